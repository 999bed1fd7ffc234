/*
 * Opens three info popups directly with the state their callers pass, and checks what each shows
 * or sends. The support dialog finds the links in its message and closes on copy. The
 * data-protection popup sends back the agreement ids it was given. The two-column bonus popup
 * lists a building's bonus for each level.
 */
using System.Collections.Generic;
using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Popups;
using Xunit;

namespace Assembly_CSharp.Tests.Forms
{
    public class InfoPopupsFormsTests : FormJobs
    {
        [Fact]
        public void TheSupportDialogListsTheMessagesLinksAndClosesOnCopy()
        {
            var dialog = OpenPopup<SupportDialogPopupContext>(AppViewModel.Popups, PopupType.SupportDialogPopup, new SupportDialogPopupContext.State
            {
                Message = "See https://help.example/a and www.help.example/b for more.",
                ShowLink = true
            });

            Assert.True(dialog.MessageHasLinks.Value);
            Assert.Equal(2, dialog.Links.Count);

            SignedInSession.Run(dialog.OnCopyClick);
            SignedInSession.StepUntil(() => AppViewModel.Popups.OpenedPopupType == null, "the dialog to close");
        }

        [Fact]
        public void TheDataProtectionPopupAcceptsTheAgreementsTheServerAskedFor()
        {
            var popup = OpenPopup<GlobalDataProtectionPopupContext>(AppViewModel.Alerts, PopupType.GlobalDataProtectionPopup, new GlobalDataProtectionPopupContext.State
            {
                Agreements = new List<int> { 3, 7 }
            });

            // The ids go out as the JSON array [3,7], in the order the state lists them.
            Assert.Contains("[3,7]", FormSteps.Sent("AcceptUserAgreement", popup.OnAccept).Body);
        }

        [Fact]
        public void TheTwoColumnBonusPopupListsTheSenatesBuildingSpeedByLevel()
        {
            var bonuses = OpenPopup<BonusesPopupContext>(AppViewModel.Alerts, PopupType.TwoColumnBonusPopup, new BonusesPopupContext.State
            {
                BuildTypeId = 100,
                PopupType = PopupType.TwoColumnBonusPopup
            });

            Assert.EndsWith("Senate", bonuses.BuildingName.Value);
            // Two levels, and the bonus doubles from the first to the second: -5%, then -10%.
            Assert.Equal(new[] { 1, 2 }, bonuses.TwoColumnBonuses.Select(b => b.BonusLevel.Value).ToArray());
            Assert.Equal(new[] { "-5%", "-10%" }, bonuses.TwoColumnBonuses.Select(b => b.FirstBonus.Value).ToArray());
            // Only the two-column list is filled for this popup type.
            Assert.Empty(bonuses.OneColumnBonuses);
        }
    }
}
