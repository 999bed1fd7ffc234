/*
 * Opens alert popups through the FormJobs helpers and checks what they show and where their
 * buttons lead. The shortage alert is opened for 3 missing construction items. The capacity alerts
 * get a reward sized from the user's current money and money limit, so the expected loss of 40
 * holds whatever money the shared user has.
 */
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Questinfo;
using Assets.ViewModel.Base.Popups;
using Xunit;

namespace Assembly_CSharp.Tests.Forms
{
    /// <summary>
    /// The alerts that ask the user before an action: a shortage and a storage that is full.
    /// </summary>
    public class AlertPopupsTests : FormJobs
    {
        [Fact]
        public void TheShortageAlertShowsTheMissingPermitsAndLeadsToTheMarket()
        {
            // ShowMissingItemsPopup must open an alert popup among AppViewModel.Alerts. Only the
            // construction item line is visible, showing 3.
            var alert = OpenPopupBy<AlertPopupContext>(AppViewModel.Alerts, PopupType.AlertPopup, () => AppViewModel.Dialogs.ShowMissingItemsPopup(3, ItemTypeId.ConstractionItem));

            Assert.Equal(2, alert.Buttons.Count);
            Assert.True(alert.Resources.ConstructionItems.Visibility.Value);
            Assert.Equal("3", alert.Resources.ConstructionItems.Value.Value);
            Assert.False(alert.Resources.TechResearchItems.Visibility.Value);

            // The first of the two buttons must open the black market form.
            OpenFormBy<Assets.ViewModel.Base.Forms.BlackMarket.BlackMarketContext>(FormType.BlackMarketForm, () => alert.Buttons[0].OnClick());
        }

        [Fact]
        public void TheCapacityAlertCountsTheLostMoneyAndClaimsOnOk()
        {
            // The reward is the room left under the limit plus 40, so exactly 40 money would be
            // lost. For example, a limit of 500 and money of 300 give a reward of 240, of which
            // 200 fit.
            var limit = ReadUser(u => u.Resources.ResourcesLimit.Money);
            var money = ReadUser(u => u.Resources.Raw.Money);
            var claimed = false;

            var capacity = OpenPopupBy<CapacityAlertPopupContext>(AppViewModel.Popups, PopupType.CapacityAlertPopup,
                () => ResourcesCapacityHelper.CheckResourcesLosses(new Resources { Money = limit - money + 40 }, () => claimed = true));

            Assert.Equal("40", capacity.RequiredResources.Money.Value.Value);
            Assert.True(capacity.ShowOk.Value);
            // The callback is held back until OK. OnOkClick runs in the session, and only then is
            // the callback called.
            Assert.False(claimed);

            SignedInSession.Run(() => capacity.OnOkClick());
            Assert.True(claimed);
        }

        [Fact]
        public void TheCapacityAlertCountsNoLossForARewardThatFits()
        {
            var moneyRoom = ReadUser(u => u.Resources.ResourcesLimit.Money - u.Resources.Raw.Money);

            // 40 money too many; 1 uranium fits.
            var capacity = OpenPopupBy<CapacityAlertPopupContext>(AppViewModel.Popups, PopupType.CapacityAlertPopup,
                () => ResourcesCapacityHelper.CheckResourcesLosses(new Resources { Money = moneyRoom + 40, Uranium = 1 }, () => { }));

            // Only the resource with a loss gets a shown line, so the uranium line stays hidden.
            Assert.Equal("40", capacity.RequiredResources.Money.Value.Value);
            Assert.False(capacity.RequiredResources.Uranium.Visibility.Value);
        }
    }
}
