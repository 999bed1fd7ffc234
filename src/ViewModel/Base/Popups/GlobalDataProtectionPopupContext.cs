/*
 * Popup for accepting user agreements. It can open the terms page that matches the current UI
 * language, and on acceptance it passes the agreement list to AcceptUserAgreementCmd. The popup
 * closes as soon as the command starts. On success the returned token is stored in settings
 * together with the current cluster and user ids, and the caller's callback receives
 * DialogResult.Retry. Nothing in this class calls the callback when the command does not succeed.
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Login;
using Assets.Model.Base.Network.GameServer;
using Assets.ViewModel.Base.Common.Contextes;
using UnityEngine;

namespace Assets.ViewModel.Base.Popups
{
    public class GlobalDataProtectionPopupContext : PopupContext<GlobalDataProtectionPopupContext.State>
    {
        public class State
        {
            public Action<DialogResult> Callback;
            /// <summary>
            /// Agreement identifiers, passed unchanged to the accept command.
            /// </summary>
            public List<int> Agreements;
        }

        /// <summary>
        /// Fallback used when the culture's language has no entry in LocaleUrl.
        /// </summary>
        private const string DefaultUrl = "https://company.example/en/terms-of-use/";

        /// <summary>
        /// Keyed by two-letter ISO language code, the same form TwoLetterISOLanguageName returns;
        /// six languages are listed.
        /// </summary>
        private readonly Dictionary<string, string> LocaleUrl = new Dictionary <string, string>
                                                                {
                                                                    {
                                                                        "en", "https://company.example/en/terms-of-use/"
                                                                    },
                                                                    {
                                                                        "ru",
                                                                        "https://company.example/ru/polzovatelskoye-soglasheniye/"
                                                                    },
                                                                    {
                                                                        "de", "https://company.example/de/nutzungsbedingungen/"
                                                                    },
                                                                    {
                                                                        "fr", "https://company.example/fr/conditions-d-utilisation/"
                                                                    },
                                                                    {
                                                                        "it", "https://company.example/it/termini-d-uso/"
                                                                    },
                                                                    {
                                                                        "es",
                                                                        "https://company.example/es/condiciones-de-uso/"
                                                                    }
                                                                };

        protected override void Set()
        {
        }

        public void OnOpenPrivacyPolicy()
        {
            var locale = AppViewModel.GetCurrentCulture().TwoLetterISOLanguageName;

            string url;
            // Any other language, for example Portuguese with code pt, opens the default page.
            if (!LocaleUrl.TryGetValue(locale, out url))
            {
                url = DefaultUrl;
            }

            Application.OpenURL(url);
        }

        public void OnAccept()
        {
            // Close(true) runs in IfStarting, so the popup is gone before the response arrives and
            // before the callback runs.
            new AcceptUserAgreementCmd(CurrentState.Agreements)
                .IfStarting(cmd => Close(true))
                .IfOk(cmd =>
                      {
                          // The token comes from the command's response, the cluster id from the
                          // auth server credentials and the user id from the game server
                          // credentials, so both credentials must already be set in settings.
                          AppModel.Settings.UserAgreementToken = new UserAgreementToken
                                                                 {
                                                                     Token = ((AcceptUserAgreementCmd)cmd).Response.Dto.Token,
                                                                     ClusterId = AppModel.Settings.AuthServer.Credentials.ClusterId,
                                                                     UserId = AppModel.Settings.GameServer.Credentials.UserSocialId
                                                                 };
                          if (CurrentState.Callback != null) 
                              CurrentState.Callback(DialogResult.Retry);
                      })
                .Execute();
        }
    }
}
