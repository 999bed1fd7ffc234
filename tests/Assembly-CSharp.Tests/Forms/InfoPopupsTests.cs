using System;
using System.Collections.Generic;
using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Gameplay.Misc;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.Popups;
using Assets.Views.Base.Common;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Assembly_CSharp.Tests.Forms
{
    public class InfoPopupsTests : FormJobs
    {
        [Fact]
        public void ACommandRefusedForWantOfConsentOpensTheDataProtectionPopupWhoseAcceptSendsTheAgreements()
        {
            IPopupState popup = null;
            Action<IPopupState> onChanged = p =>
            {
                if (p.Type == PopupType.GlobalDataProtectionPopup && p.IsOpened)
                {
                    popup = p;
                }
            };
            SignedInSession.Run(() => AppViewModel.Alerts.PopupChanged += onChanged);
            try
            {
                SignedInSession.SetNextFault("UnityNotificationManager.SaveSettings", ErrorCode.UserAgreementIsNotAccepted, "[3,7]");
                Assert.False(SignedInSession.Execute(() => new SetNotificationSettingsCmd(new Dictionary<int, int> { { 4, 1 } })));
                SignedInSession.StepUntil(() => popup != null, "the data protection popup to open");
            }
            finally
            {
                SignedInSession.Run(() => AppViewModel.Alerts.PopupChanged -= onChanged);
            }
            var consent = ((BaseView<GlobalDataProtectionPopupContext>)popup).Context;

            SignedInSession.SetNextAnswer("AcceptUserAgreement", "{'t':'token-37'}");
            var calls = SignedInSession.Servers.Game.Calls.Count(c => c.Method == "AcceptUserAgreement");
            SignedInSession.Run(consent.OnAccept);
            SignedInSession.StepUntil(() => AppModel.Settings.UserAgreementToken != null && AppModel.Settings.UserAgreementToken.Token == "token-37", "the agreement token");

            Assert.Equal(calls + 1, SignedInSession.Servers.Game.Calls.Count(c => c.Method == "AcceptUserAgreement"));
            Assert.Equal(new[] { 3, 7 }, JToken.Parse(SignedInSession.LastCall("AcceptUserAgreement").Body).Select(a => (int)a).ToArray());
            Assert.True(SignedInSession.Run(() => AppModel.Settings.UserAgreementToken.UserId == AppModel.Settings.GameServer.Credentials.UserSocialId));
            Assert.False(popup.IsOpened);
        }
    }
}
