/*
 * Shows the level-up popup when the user's level rises, checking again on each level-change event.
 * The popup opens only if an old level is known, the new level is above it and at least the
 * configured LevelUpShowLevel, and no popup was already opened for that level. The popup's
 * callback stops early when the level-ten first-deposit check passes. Otherwise it runs the Google
 * Play check, then the Facebook attach prompt, then the advertising level report.
 */
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.ViewModel.Base.Common;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Popups;


namespace Assets.ViewModel.Base.Controls.MainScene
{
    public class LevelUpManagerContext : RefreshableContext
    {
        private const int AggressivePackAppearanceLevel = 10;
        private const int GooglePlayAppearanceLevel = 3;

        /// <summary>
        /// The last level a popup was opened for. It starts at zero, so a later refresh at the same
        /// level does not open the popup again.
        /// </summary>
        private int _lastTimeLevelShown;

        public LevelUpManagerContext()
        {            
        }

        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(user.Experience.OnLevelChanged);
        }

        protected override void Refresh(UserReadContext user)
        {
            TryShowLevelUpPopup(user);
        }

        private void TryShowLevelUpPopup(UserReadContext user)
        {            
            var level = user.Experience.OldLevel;
            var currentLevel = user.Experience.Level;

            if (!level.HasValue)
                return;

            if (!level.HasValue || currentLevel <= level || currentLevel < AppModel.Settings.Features.LevelUpShowLevel || _lastTimeLevelShown == currentLevel)
                return;
           
            // Example: old level 4, level 5 and LevelUpShowLevel 3 open the popup and store 5
            // here; a second refresh while the level is still 5 is then skipped.
            _lastTimeLevelShown = currentLevel;
            AppViewModel.Alerts.Open(PopupType.LevelUpPopup, new LevelUpContext.State { OldLevel = level.Value, NewLevel = currentLevel, Experience = user.Experience.Experience, Callback = () =>
            {
                // A true result ends the callback here, skipping the Google Play, Facebook and
                // advertising steps.
                if (TryOpenAggressivePackForm()) return;

                TryShowGooglePlusAlert();

                AppViewModel.Facebook.TryAttachWith(FacebookHelper.AttantionTo.UserLevel);
                AppModel.Advertising.TryReportReachesLevel(currentLevel);
            } });
        }

        private static bool TryOpenAggressivePackForm()
        {
            using (var user = AppModel.ReadUser())
            {
                // True only at exactly level 10 with a non-null first deposit state, so any other
                // level falls through to the later callback steps.
                if (user.Experience.Level != AggressivePackAppearanceLevel)
                    return false;

                if (user.Quests.GetFirstDepositState() == null)
                    return false;
            }

            return true;
        }
        
        private static bool TryShowGooglePlusAlert()
        {
            if (!AppModel.Social.GooglePlay.IsSupported || AppModel.Social.GooglePlay.IsAuthenticated)
                return false;

            using (var user = AppModel.ReadUser())
            {
                if (user.Experience.Level != GooglePlayAppearanceLevel)
                    return false;
            }

            return true;
        }
    }
}
