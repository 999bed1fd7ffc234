/*
 * Buy-and-use popup for a hero resurrection priced by the hero's level. Refresh is rerun through
 * the hero's StatusChanged event; it closes the popup once the hero is not dead and fills Price
 * from the level table. On the silver path a short balance opens the missing-resources popup,
 * which resurrects from its callback. On the gold path it only opens the missing-crystals popup.
 * Each resurrection runs ResurrectHeroCmd with a byGold flag.
 */
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Hero.Commands;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Controls;


namespace Assets.ViewModel.Base.Popups
{
  public class HeroResurrectPopupContext : BuyAndUsePopupContext<HeroResurrectPopupContext.State2>
  {
    public readonly ResourcesContext Price = new ResourcesContext();

    protected override void Set()
    {
      ItemTypeId = 5201;
    }

    protected override void Subscribe(UserReadContext user)
    {
      Subscriber.Enable(user.Hero.StatusChanged);
    }

    protected override void Refresh(UserReadContext user)
    {
      if (user.Hero != null)
      {
        if (user.Hero.State != HeroState.Dead)
        {
          Close(false);
        }
        // The gold price goes in the first slot of Resources and the silver price in the last. The
        // level table is indexed directly by the hero's level.
        Price.Set(new Resources(StaticData.Current.HeroData.HeroLevelInfoByLevel[user.Hero.Level].ResurrectionGoldPrice, 0, 0, 0, 0, 0, 
          StaticData.Current.HeroData.HeroLevelInfoByLevel[user.Hero.Level].ResurrectionSilverPrice));
      }
    }

    private void ResurrectBySilver()
    {
      var price = Resources.FromSilver(Price.Resources.Silver);
      if (CheckPriceBySilver(price))
      {
        Resurrect(false, null, price);
      }
    }

    private void ResurrectByGold()
    {
      var price = Resources.FromGoldMoney(Price.Resources.GoldMoney);
      if (CheckPriceByGold(price))
      {
        Resurrect(true, null, price);
      }
    }

    private bool CheckPriceBySilver(Resources price)
    {
      using (var user = AppModel.ReadUser())
      {
        if (user.Resources.IsEnough(price))
        {
          return true;
        }

        // The shortfall is the price minus the user's raw resources. The callback resurrects by
        // silver, passing the missing resources and the price that the dialog hands back.
        AppViewModel.Dialogs.ShowMissingResourcesPopup(Resources.Substract(price, user.Resources.Raw), (missingResources, resourcesPrice) => Resurrect(false, missingResources, resourcesPrice));
        return false;
      }
    }

    private bool CheckPriceByGold(Resources price)
    {
      using (var user = AppModel.ReadUser())
      {
        if (user.Resources.IsEnough(price))
        {
          return true;
        }

        AppViewModel.Dialogs.ShowMissingCrystalsPopup(Resources.Substract(price, user.Resources.Raw));

        return false;
      }
    }

    private void Resurrect(bool byGold, Resources resourcesMissing, Resources resourcesPrice)
    {
      new ResurrectHeroCmd(
        resourcesPrice,
        resourcesMissing,
       byGold).Execute();
    }

    public new class State2 : BuyAndUsePopupContext<State2>.State
    {
    }
  }
}
