/*
 * Popup that asks the player to log in with Google Play. The message text is set when the popup is
 * enabled, and the confirm action closes the popup and forces a login. The login callback shows an
 * error message on failure, or on success processes social achievements for the current user.
 */
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Network.GameServer;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Popups
{
    public class GooglePlayContext : PopupContext
    {
        public StringProperty Message = new StringProperty();

        protected override void OnEnabled()
        {
            Message.SetLocalizedValue("common-googlePlus-loginToGooglePlus");
        }

        public void ClosePopup()
        {
            Close(false);
        }

        public void OnClickCallback()
        {
            // The popup is closed before login starts, so the callback never refers back to it.
            ClosePopup();

            AppModel.Social.GooglePlay.ForceLogin(
                                                  (success, granted) =>
                                                  {
                                                      // On failure the granted flag picks the text: true
                                                      // gives the login-error message, false the
                                                      // not-granted message.
                                                      if (!success)
                                                      {
                                                          AppViewModel.Dialogs.OpenMessageBox(
                                                                                              granted
                                                                                                  ? Localizer.Instance.Localize("forms-settings-profile-googlePlayServiceLoginError")
                                                                                                  : Localizer.Instance.Localize("forms-settings-profile-googlePlayServiceNotGranted")
                                                              );
                                                      }
                                                      else
                                                      {
                                                          // Achievements are processed inside a read scope of
                                                          // the user, which is disposed right after.
                                                          using (var user = AppModel.ReadUser())
                                                          {
                                                              user.Stats.ProcessSocialAchievements();
                                                          }
                                                      }
                                                  });
        }
    }
}
