using System.Collections.Generic;
using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Popups;
using Json;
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

            Assert.Contains("[3,7]", FormSteps.Sent("AcceptUserAgreement", popup.OnAccept).Body);
        }

        [Fact]
        public void TheTwoColumnBonusPopupListsTheSenatesBuildingSpeedByLevel()
        {
            var types = SignedInSession.Run(() => StaticData.Current.SceneObjectTypes);
            var senate = "{\"i\":100,\"n\":{\"c\":\"Senate\"},\"bi\":{\"lc\":[{\"c\":5},{\"c\":10},{\"c\":15}]}}".FromJsonStr<SceneObjectType>(false);
            SignedInSession.Run(() =>
            {
                types.Add(senate);
                StaticData.Current = StaticData.Current;
            });
            try
            {
                var bonuses = OpenPopup<BonusesPopupContext>(AppViewModel.Alerts, PopupType.TwoColumnBonusPopup, new BonusesPopupContext.State
                {
                    BuildTypeId = 100,
                    PopupType = PopupType.TwoColumnBonusPopup
                });

                Assert.EndsWith("Senate", bonuses.BuildingName.Value);
                Assert.Equal(new[] { 1, 2, 3 }, bonuses.TwoColumnBonuses.Select(b => b.BonusLevel.Value).ToArray());
                Assert.Equal(new[] { "-5%", "-10%", "-15%" }, bonuses.TwoColumnBonuses.Select(b => b.FirstBonus.Value).ToArray());
                Assert.Empty(bonuses.OneColumnBonuses);
            }
            finally
            {
                SignedInSession.Run(() =>
                {
                    types.Remove(senate);
                    StaticData.Current = StaticData.Current;
                });
            }
        }
    }
}
