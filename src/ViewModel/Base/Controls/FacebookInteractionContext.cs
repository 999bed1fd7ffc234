/*
 * Sets up a pair of Facebook login and logout buttons from a Data value passed at construction.
 * The constructor decides once which buttons are enabled and what the login button says, based on
 * the current Facebook login state. These texts and flags are not recalculated later. The click
 * methods just invoke the callbacks that Data supplied for the enabled buttons.
 */
#region

using System;
using System.Runtime.InteropServices;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

#endregion

namespace Assets.ViewModel.Base.Controls
{
    public class FacebookInteractionContext : SimpleContext
    {
        #region Constants and Fields

        /// <summary>
        /// Both start as true, but the constructor always overwrites them.
        /// </summary>
        public readonly BoolProperty LoginEnabled = new BoolProperty(true);
        public readonly BoolProperty LogoutEnabled = new BoolProperty(true);

        public readonly StringProperty LoginText = new StringProperty();
        public readonly StringProperty LogoutText = new StringProperty();

        private readonly Action _loginClickedCallback;
        private readonly Action _logoutClickedCallback;

        #endregion

        #region Constructor

        public FacebookInteractionContext(Data data)
        {
            // When login is disabled, the callback and text stay unset, so OnLoginClicked does
            // nothing.
            if (data.LoginEnabled)
            {
                _loginClickedCallback = data.LoginClickedCallback;

                // A logged-in user sees either an invite-friends or a refresh-profile label,
                // depending on LoginButtonState. Otherwise the button offers to connect.
                if (AppModel.Social.Facebook.IsLoggedIn)
                {
                    LoginText.Set(data.LoginButtonState == LoginButtonState.Invitable
                                      ? Localizer.Instance.Localize("facebook-inviteFriends")
                                      : Localizer.Instance.Localize("forms-formSenate_refresh_profile"));
                }
                else
                {
                    LoginText.Set(Localizer.Instance.Localize("forms-settingsForm-connet_with_facebook"));
                }
            }

            // As with login, a disabled logout leaves its callback null, so OnLogoutClicked does
            // nothing.
            if (data.LogoutEnabled)
            {
                _logoutClickedCallback = data.LogoutClickedCallback;
                LogoutText.Set(Localizer.Instance.Localize("forms-settingsForm-logout"));
            }

            LoginEnabled.Set(data.LoginEnabled);
            // Logout is enabled only when Data allows it and the user is logged in. For example,
            // LogoutEnabled true while logged out leaves it disabled, even though the callback was
            // stored.
            LogoutEnabled.Set(data.LogoutEnabled && AppModel.Social.Facebook.IsLoggedIn);
        }

        #endregion

        #region Mehods called from View(xml)

        public void OnLoginClicked()
        {
            if (_loginClickedCallback != null)
            {
                _loginClickedCallback();
            }
        }


        public void OnLogoutClicked()
        {
            if (_logoutClickedCallback != null)
            {
                _logoutClickedCallback();
            }
        }

        #endregion

        #region Enums

        #region Nested type: Data

        /// <summary>
        /// Constructor options. When arguments are left out of the declared constructor, they
        /// default to true, true, null, null and Refreshable. A plain new Data() uses the struct's
        /// default constructor instead, which leaves both flags false, both callbacks null and
        /// LoginButtonState as Invitable.
        /// </summary>
        public struct Data
        {
            public bool LoginEnabled;
            public bool LogoutEnabled;
            public Action LoginClickedCallback;
            public Action LogoutClickedCallback;
            public LoginButtonState LoginButtonState;

            public Data(
                [Optional, DefaultParameterValue(true)] bool loginEnabled,
                [Optional, DefaultParameterValue(true)] bool logoutEnabled,
                [Optional, DefaultParameterValue(null)] Action loginClickedCallback,
                [Optional, DefaultParameterValue(null)] Action logoutClickedCallback,
                [Optional, DefaultParameterValue(LoginButtonState.Refreshable)] LoginButtonState loginButtonState)
            {
                LoginEnabled = loginEnabled;
                LogoutEnabled = logoutEnabled;
                LoginClickedCallback = loginClickedCallback;
                LogoutClickedCallback = logoutClickedCallback;
                LoginButtonState = loginButtonState;
            }
        }

        #endregion

        #region Nested type: LoginButtonState

        /// <summary>
        /// Affects only the login label shown to an already logged-in user.
        /// </summary>
        public enum LoginButtonState
        {
            Invitable,
            Refreshable
        }

        #endregion

        #endregion
    }
}
