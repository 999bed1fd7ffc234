/*
 * Shows whether the user is still under novice protection and how long it has left. Initialize
 * reads the protection flag. Subscribe depends on that flag, so it must run after Initialize, and
 * it turns on normalization refreshes only for a protected user. RefreshOnNormalized recalculates
 * the remaining time on each normalization. When the time runs out, it clears the flag and
 * switches those refreshes off.
 */
#region

using System;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Popups;

#endregion

namespace Assets.ViewModel.Base.Controls
{
    public class BeginnerUserControlContext : RefreshableContext
    {
        #region Fields

        public readonly BoolProperty IsBeginnerUser = new BoolProperty();
        public readonly StringProperty TimeToDisableDome = new StringProperty();

        #endregion

        #region Methods


        protected override void Initialize(UserReadContext user)
        {
            var isBeginnerUser = user.Experience.IsUserUnderNoviceProtection();
            IsBeginnerUser.Set(isBeginnerUser);
        }


        protected override void Subscribe(UserReadContext user)
        {
            // A user who was never protected gets no subscription, so RefreshOnNormalized is not
            // driven for them.
            if (IsBeginnerUser)
            {
                Subscriber.EnableOnNormalized(user);
            }
        }


        protected override void RefreshOnNormalized(UserReadContext user)
        {
            if (IsBeginnerUser)
            {
                // Protection ends SkilledUserDays after registration, measured against the
                // normalization time. For example, registering at day 0 00:00 with 7 skilled-user
                // days and normalizing at day 5 12:30 leaves 1 day 11:30.
                var timeToDisable = user.Experience.RegistratinTime.AddDays(StaticData.Current.SkilledUserDays) -
                                    user.Normalization.Time;
                if (timeToDisable > TimeSpan.Zero)
                {
                    // Seconds are dropped, so the text shows only days, hours and minutes.
                    TimeToDisableDome.Set(DateFormatHelper.GetDateTimeString(
                        new TimeSpan(timeToDisable.Days, timeToDisable.Hours, timeToDisable.Minutes, 0),
                        DateFormatModes.Full, false, false, false));
                    return;
                }
                IsBeginnerUser.Set(false);
            }
            // This is reached both when the flag was already false and when the time has just run
            // out, so refreshes stop in either case.
            Subscriber.DisableOnNormalized();
        }

        #endregion


        #region Mehods called from View(xml)

        public void OnNewbieClick()
        {
            AppViewModel.Dialogs.OpenMessageBox(
                Localizer.Instance.Localize("controls-newbieProtectionControl-my_prot_desc"), DialogResult.Ok, true,
                null, null, true);
        }

        #endregion
    }
}
