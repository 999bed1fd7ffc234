/*
 * Opens the resurrection-losses popup whenever the hero's resurrected-with-losses event fires
 * while this context is enabled. The handler is subscribed on enable and unsubscribed on disable.
 */
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Gameplay.Hero.Commands;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.Model.Base.Gameplay;

namespace Assets.ViewModel.Base.Popups.Hero
{
    public class HeroResurrectionLossesViewerContext : RefreshableContext    
    {
        protected override void OnEnabled()
        {
            using (UserReadContext user = AppModel.ReadUser())
            {
                user.Hero.HeroResurrectedWithLosses.Subscribe(TryShowLossesPopup, null);
            }
        }


        protected override void OnDisabled()
        {
            // Once the app model is inactive, unsubscribing is skipped and no user is read.
            if (!AppModel.IsActive)
                return;
            
            using (UserReadContext user = AppModel.ReadUser())
            {
                user.Hero.HeroResurrectedWithLosses.Unsubscribe(TryShowLossesPopup);
            }
        }


        private static void TryShowLossesPopup(
            UserReadContext user,
            ResurrectHeroCmd.Output losses)
        {
            if (losses == null) // no losses, form should not be shown
                return;

            // Copies the three loss fields from the command output into a fresh popup state.
            AppViewModel.Popups.Open(
                PopupType.HeroResurrectionLossesPopup,
                new HeroResurrectionLossesContext.State
                    {
                        LostExperience = losses.LostExperience,
                        LostSkillPoints = losses.LostSkillPoints,
                        LostLevelsBySkillTypeId = losses.LostLevelsBySkillTypeId
                    });
        }
    }
}
