/*
 * Backs the settings form: it holds bindable properties for the music, sound, animation and
 * language toggles, the social login buttons and the link labels, and turns button clicks into
 * opened forms, URLs or app restarts. The constructor builds the Facebook sub-context and sets the
 * Google and latest-updates visibility. Initialize fills labels and toggles from the user's stored
 * GameSettings, and only then subscribes the change handlers, so loading the values does not write
 * them back. Each toggle handler saves its change through AppModel.EditUserOrUseCurrent. A
 * language change asks for confirmation first, then either saves the locale and restarts or puts
 * back the index read in Initialize.
 */
using System.Collections.Generic;
using Assets.Dependencies.Build;
using Assets.Model.Base;
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Settings;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Misc;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Popups;
using UnityEngine;

namespace Assets.ViewModel.Base.Forms.Settings
{
    public class SettingsContext: FormContext
    {
        /// <summary>
        /// Built once in the constructor; its login and logout callbacks are OnFacebookLoginClicked
        /// and OnFacebookLogoutClicked.
        /// </summary>
        public readonly FacebookInteractionContext FacebookInteraction;
        public readonly BoolProperty MusicEnabled = new BoolProperty();
        public readonly BoolProperty SoundEnabled = new BoolProperty();
        public readonly BoolProperty AnimationEnabled = new BoolProperty();
        public readonly IntProperty LanguageIndex = new IntProperty();
        public readonly StringProperty AdditionalInformation = new StringProperty();
        public readonly StringProperty GoogleButtonText = new StringProperty();
        /// <summary>
        /// Starts false, but the constructor switches it to true.
        /// </summary>
        public readonly BoolProperty GoogleButtonVisibility = new BoolProperty(false);
        public readonly StringProperty ForumLabel = new StringProperty();
        public readonly StringProperty LatestUpdatesLabel = new StringProperty();
        /// <summary>
        /// Hidden when the current language is Russian; OnLatestUpdatesClicked applies the same
        /// check.
        /// </summary>
        public readonly BoolProperty LatestUpdatesLabelVisibility = new BoolProperty();
        public readonly StringProperty PrivacyPolicyLabel = new StringProperty();
        public readonly StringProperty TermsAndConditionsLabel = new StringProperty();
        public readonly BoolProperty IsKoreanChineseEnabled = new BoolProperty();

        /// <summary>
        /// The language index loaded in Initialize, which Callback restores when the user declines
        /// a change; it stays -1 until Initialize runs.
        /// </summary>
        private int _oldLanguageIndex = -1;

        public SettingsContext()
        {
            FacebookInteraction = new FacebookInteractionContext(new FacebookInteractionContext.Data(true, true, OnFacebookLoginClicked, OnFacebookLogoutClicked, FacebookInteractionContext.LoginButtonState.Refreshable));
            UpdateGoogleButtonText();
            this.GoogleButtonVisibility.Set(true);
            LatestUpdatesLabelVisibility.Set(AppViewModel.GetCurrentLanguage() != Language.Russian);
        }

        protected sealed override void Initialize(UserReadContext user)
        {
            CanGoBack.Set(false);
            TitleText.Set(Localization.Get("forms-settingsForm-title"));
            ForumLabel.Set(Localizer.Instance.Localize("settings_form_forum"));
            LatestUpdatesLabel.Set(Localizer.Instance.Localize("settings_form_latestUpdates"));
            PrivacyPolicyLabel.Set(Localizer.Instance.Localize("forms-settingsForm-privacyLabel"));
            TermsAndConditionsLabel.Set(Localizer.Instance.Localize("forms-settingsForm-termsLabel"));

            // These values are set before the OnChange subscriptions below, so filling the form
            // does not fire the save handlers or the language dialog.
            MusicEnabled.Set(user.GameSettings.MusicEnabled);
            SoundEnabled.Set(user.GameSettings.SoundsEnabled);
            AnimationEnabled.Set(user.GameSettings.AnimationEnabled);
            LanguageIndex.Set((int)LanguageHelper.GetLanguage(user.GameSettings.LocaleName));

            // Taken after LanguageIndex is set, so it matches the stored locale.
            _oldLanguageIndex = LanguageIndex;

            MusicEnabled.OnChange += OnMusicToggle;
            SoundEnabled.OnChange += OnSoundToggle;
            AnimationEnabled.OnChange += OnAnimationToggle;
            LanguageIndex.OnChange += OnLanguageIndexCanged;

            UpdateAdditionalInformation();
        }
        
        /// <summary>
        /// Builds a diagnostics line from the user info string, then " d+" or " d-" for a debug or
        /// release build, then each distinct texture format used by the loaded UIAtlas objects, for
        /// example "... d- RGBA32 ETC_RGB4".
        /// </summary>
        private void UpdateAdditionalInformation()
        {
            var baseInfo = AppModel.Settings.ToUserInfoString();
            baseInfo += " d" + (Debug.isDebugBuild ? "+" : "-");

            // A HashSet keeps each format once, so several atlases in the same format add one
            // entry; its enumeration order is not defined.
            var hashSet = new HashSet<string>();

            var atlases = Resources.FindObjectsOfTypeAll<UIAtlas>();
            foreach (var atlas in atlases)
            {
                // An atlas whose texture is not a Texture2D gives null here and is skipped.
                var texture = atlas.texture as Texture2D;
                if (texture != null)
                {
                    hashSet.Add(texture.format.ToString());
                }
            }

            foreach (var format in hashSet)
            {
                baseInfo += " " + format;
            }

            AdditionalInformation.Set(baseInfo);
        }

        public void OnNotificationSettingsClicked()
        {
            AppViewModel.Forms.Open(FormType.NotificationsSettingsForm, null);
        }

        public void OnReportsSettingsClicked()
        {
            AppViewModel.Forms.Open(FormType.ReportSettingsForm, null);
        }

        public void OnHelpClicked()
        {
            AppViewModel.Forms.Open(FormType.HelpForm, null);
        }

        public void OnFacebookLoginClicked()
        {
            // If a user is already logged in, this click only restarts; otherwise the login is
            // prepared along with the restart.
            if (AppModel.Social.Facebook.IsLoggedIn)
            {
                AppViewModel.Restart();
            }
            else
            {
                AppViewModel.Facebook.PrepareToLoginAndRestart();
            }
        }

        public void OnFacebookLogoutClicked()
        {
            // Logout runs before Restart, so the session is ended before the app reloads.
            AppViewModel.Facebook.Logout();
            AppViewModel.Restart();
        }

        public void OnGoogleButtonClicked()
        {
            if (!AppModel.Social.GooglePlay.IsAuthenticated)
            {
                // Login completes in the callback. On failure, granted picks the message: true
                // shows the login error and false shows the not-granted text. The button text is
                // refreshed in both cases.
                AppModel.Social.GooglePlay.ForceLogin((success, granted) =>
                {
                    if (!success)
                    {
                        AppViewModel.Dialogs.OpenMessageBox(granted ?
                            Localizer.Instance.Localize("forms-settings-profile-googlePlayServiceLoginError") :
                            Localizer.Instance.Localize("forms-settings-profile-googlePlayServiceNotGranted"),
                            DialogResult.Ok, true, null, null, true);
                    }
                    UpdateGoogleButtonText();
                });
            }
            else
            {
                // The logout path refreshes the button text at once, since no callback is
                // involved.
                AppModel.Social.GooglePlay.Logout();
                UpdateGoogleButtonText();
            }
        }

        public void OnGoogleLogoutlButtonClicked()
        {
        }

        public void OnPrivacyPolicyClicked()
        {
            AnalyticsManager.OpenUrl(Localizer.Instance.Localize("forms-settingsForm-privacy"));
        }

        public void OnTermsAndConditionsClicked()
        {
            AnalyticsManager.OpenUrl(Localizer.Instance.Localize("forms-settingsForm-terms"));
        }

        public void OnForumClicked()
        {
            AnalyticsManager.OpenUrl(Localizer.Instance.Localize(BuildSettings.ForumUrl));
        }

        public void OnLatestUpdatesClicked()
        {
            // Mirrors LatestUpdatesLabelVisibility, so the link does nothing in Russian even if
            // the click reaches here.
            if (AppViewModel.GetCurrentLanguage() == Language.Russian)
            {
                return;
            }

            AnalyticsManager.OpenUrl(Localizer.Instance.Localize("forms-settingsForm-game"));
        }

        private void UpdateGoogleButtonText()
        {
            // The label follows the current Google Play auth state; it is called from the
            // constructor and after every login or logout attempt.
            this.GoogleButtonText.Set(AppModel.Social.GooglePlay.IsAuthenticated ? 
                Localizer.Instance.Localize("forms-settingsForm-logout") : 
                Localizer.Instance.Localize("forms-settingsForm-connet_with_google"));
        }

        private void OnMusicToggle()
        {
            // Each toggle writes the property's current value into one settings field; the using
            // block ends the edit right after that write.
            using (var user = AppModel.EditUserOrUseCurrent())
            {
                user.GameSettings.MusicEnabled = MusicEnabled;
            }
        }

        private void OnSoundToggle()
        {
            using (var user = AppModel.EditUserOrUseCurrent())
            {
                user.GameSettings.SoundsEnabled = SoundEnabled;
            }
        }

        private void OnAnimationToggle()
        {
            using (var user = AppModel.EditUserOrUseCurrent())
            {
                user.GameSettings.AnimationEnabled = AnimationEnabled;
            }
        }

        private void OnLanguageIndexCanged()
        {
            // LanguageIndex already holds the new choice at this point; nothing is saved until
            // Callback gets the Yes or No answer.
            AppViewModel.Dialogs.OpenMessageBox(Localizer.Instance.Localize("alert-language-changed-text"), DialogResult.Yes | DialogResult.No, false, Callback, null, false);
        }

        private void Callback(DialogResult dialogResult)
        {
            switch (dialogResult)
            {
                case DialogResult.Yes:
                    // The chosen index is cast back to Language and turned into a locale; the app
                    // restarts only if the command succeeds.
                    new SetUserLocaleCmd(LanguageHelper.ToLocale((Language)LanguageIndex.Value))
                        .IfOk((cmd) =>
                        {
                            AppViewModel.Restart();
                        })
                        .Execute();
                    break;
                case DialogResult.No:
                    // The handler is removed while the old index is restored, so this Set does not
                    // open the dialog again. For example, if the old index was 0 and the user
                    // picked 2 and then answered No, the index goes back to 0 with no second
                    // prompt. Any other dialog result leaves the index as it is.
                    LanguageIndex.OnChange -= OnLanguageIndexCanged;
                    LanguageIndex.Set(_oldLanguageIndex);
                    LanguageIndex.OnChange += OnLanguageIndexCanged;
                    break;
            }
        }
    }
}
