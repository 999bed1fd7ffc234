/*
 * Buy-and-use popup for item type 5203 that shows how many hero skill points are spent. Set only
 * picks the item type. Refresh is rerun through the skill change and skill point events and either
 * writes the localized text or closes the popup.
 */
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Popups
{
  public class HeroRestoreSkillsPopupContext : BuyAndUsePopupContext<HeroRestoreSkillsPopupContext.State2>
  {
    public StringProperty Text = new StringProperty();
    
    protected override void Set()
    {
      ItemTypeId = 5203;
    }

    protected override void Subscribe(UserReadContext user)
    {
      Subscriber.Enable<SceneObject>(user.Hero.Skills.OnChanged);
      Subscriber.Enable(user.Hero.Skills.SkillPointsChanged);
    }

    protected override void Refresh(UserReadContext user)
    {
      if (user.Hero != null && user.Hero.Skills != null)
      {
        // When no points are spent, the popup closes without updating the text.
        if (user.Hero.Skills.SkillPointsSpended > 0)
        {
          Text.Set(Localizer.Instance.Localize("popups-hero_restoreSkillsText", user.Hero.Skills.SkillPointsSpended));
        }
        else
        {
          Close(false);
        }
      }
    }

    public new class State2 : BuyAndUsePopupContext<State2>.State
    {
    }
  }
}
