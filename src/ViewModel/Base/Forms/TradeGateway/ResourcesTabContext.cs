/*
 * Collects search bounds for resource offers and opens the trading offers form with them. Refresh
 * updates the caravan info and re-enables search. The search click builds a GetOffersDto from the
 * resource selection, the slider range and the player's alliance members.
 */
namespace Assets.ViewModel.Base.Forms.TradeGateway
{
  using Assets.Model.Base;
  using Assets.Model.Base.Gameplay;
  using Assets.Model.Base.Gameplay.Trading.Commands;
  using Assets.ViewModel.Base.Common.Contextes;
  using Assets.ViewModel.Base.Common.Contextes.Core;

  using System.Collections.Generic;
  using System.Linq;

  public class ResourcesTabContext : RefreshableContext
  {
    public readonly CaravansContext CaravansInfo = new CaravansContext();
    public readonly ResourcesSelectionContext ResourcesSelection = new ResourcesSelectionContext();
    public readonly IntProperty LowerSliderValue = new IntProperty();
    public readonly IntProperty UpperSliderValue = new IntProperty();
    public readonly BoolProperty SearchEnabled = new BoolProperty(true);

    protected override void Subscribe(UserReadContext user)
    {
    }

    protected override void Initialize(UserReadContext user)
    {
    }

    protected override void Refresh(UserReadContext user)
    {
      this.CaravansInfo.Set(user);
      this.SearchEnabled.Set(true);
    }

    private void OnSearchResourcesClick()
    {
      // Search is disabled while the request is assembled and the offers form is opened, then
      // enabled again.
      this.SearchEnabled.Set(false);
      // An upper slider value of 20000 or more removes the upper bound by using long.MaxValue.
      var upperValue = (this.UpperSliderValue.Value >= 20000) ? long.MaxValue : this.UpperSliderValue.Value;

      var allianceMates = new List<long>();
      using (var user = AppModel.ReadUser())
      {
        if (user.Alliance.HasAlliance)
        {

          // Member ids are copied out inside the using block, while the user read is open; without
          // an alliance the list stays empty.
          allianceMates.AddRange(user.Alliance.Membership.Members.Select(member => member.UserId));
        }
      }

      var offersContext = new TradingOffersContext.State()
      {
        Type = TradingOffersContext.OfferType.Resources,
        GetOffersRequest = new GetOffersDto()
        {
          Count = TradeGatewayContext.GetOffersCount,

          OfferTypeFilter = this.ResourcesSelection.GetAlienSelection(),
          SearchTypeFilter = this.ResourcesSelection.GetMySelection(),

          ResOfferedMinFilter = this.LowerSliderValue,
          ResOfferedMaxFilter = upperValue,

          AllianceMates = new List<long>(allianceMates)
        }
      };

      AppViewModel.Forms.Open(FormType.TradingOffersForm, offersContext);
      this.SearchEnabled.Set(true);
    }
  }
}
