/*
 * Drives info popups the way the program opens them, rather than with a hand-made state: through a
 * server fault that demands consent, a building's bonus details button, and a bank pack's details
 * button. Each test first changes the user, the static data or the payment products, and puts them
 * back in a finally block, so a failed assert leaves no changed data behind. OpenedBy catches the
 * popup through the popup manager's change event. The tests then cast the view it returns to reach
 * its context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assembly_CSharp.Tests.Commands.World;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Misc;
using Assets.Model.Base.Gameplay.Payments;
using Assets.Model.Base.Gameplay.Quests;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Stats;
using Assets.ViewModel.Base.Forms.Bank;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Common;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.Forms.BuildingInfo;
using Assets.ViewModel.Base.Popups;
using Assets.Views.Base.Common;
using Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Assembly_CSharp.Tests.Forms
{
    public class InfoPopupsTests : FormJobs
    {
        [Fact]
        public void ACommandRefusedForWantOfConsentOpensTheDataProtectionPopupWhoseAcceptSendsTheAgreements()
        {
            // A token kept by an earlier run of the program stays in the settings.
            SignedInSession.Run(() => AppModel.Settings.UserAgreementToken = null);
            // The next settings save fails with the not-accepted error, and its payload names the
            // agreements, 3 and 7, that the popup then has to send.
            SignedInSession.SetNextFault("UnityNotificationManager.SaveSettings", ErrorCode.UserAgreementIsNotAccepted, "[3,7]");
            var popup = OpenedBy(AppViewModel.Alerts, PopupType.GlobalDataProtectionPopup, () =>
                Assert.False(SignedInSession.Execute(() => new SetNotificationSettingsCmd(new Dictionary<int, int> { { 4, 1 } }))));
            var consent = ((BaseView<GlobalDataProtectionPopupContext>)popup).Context;

            SignedInSession.SetNextAnswer("AcceptUserAgreement", "{'t':'token-37'}");
            // Counted before the click, so the assert below sees exactly one new accept call,
            // whatever earlier tests sent.
            var calls = SignedInSession.Servers.Game.Calls.Count(c => c.Method == "AcceptUserAgreement");
            SignedInSession.Run(consent.OnAccept);
            // Waits for the token from the stubbed answer rather than for any token.
            SignedInSession.StepUntil(() => AppModel.Settings.UserAgreementToken != null && AppModel.Settings.UserAgreementToken.Token == "token-37", "the agreement token");

            Assert.Equal(calls + 1, SignedInSession.Servers.Game.Calls.Count(c => c.Method == "AcceptUserAgreement"));
            // The accept body is a bare JSON array of the ids from the fault's payload.
            Assert.Equal(new[] { 3, 7 }, JToken.Parse(SignedInSession.LastCall("AcceptUserAgreement").Body).Select(a => (int)a).ToArray());
            // The token is stored against the signed-in user's social id.
            Assert.True(SignedInSession.Run(() => AppModel.Settings.UserAgreementToken.UserId == AppModel.Settings.GameServer.Credentials.UserSocialId));
            Assert.False(popup.IsOpened);
        }

        [Fact]
        public void TheBuildingsBonusDetailsListEveryLevelAndHighlightTheBuildingsOwn()
        {
            SceneObjectType kept = null;
            World.Static(s =>
            {
                // The type with id 100 is kept aside, if there is one, so the finally block can
                // put it back.
                kept = s.SceneObjectTypes.Find(t => t.Id == 100);
                s.SceneObjectTypes.Remove(kept);
                // The replacement lists three bonus levels, and the details popup turns them into
                // three rows.
                s.SceneObjectTypes.Add("{'i':100,'n':{'c':'Command Center'},'bi':{'g':0,'lc':[{'c':5},{'c':10},{'c':15}]}}".FromJsonStr<SceneObjectType>(false));
            });
            // Adds one building of that type, with id 8100, to the sector scene for the bonuses
            // block to read.
            World.Edit(u => u.RawGameData.Sector.SectorScene.SceneObjects.Add("{'i':8100,'t':100,'c':{'l':2},'bi':{},'gi':{'x':1,'y':1}}".FromJsonStr<SceneObject>(false)));
            try
            {
                // As the building's info form does: its bonuses block, then the details button.
                var popup = OpenedBy(AppViewModel.Alerts, PopupType.TwoColumnBonusPopup, () => SignedInSession.Run(() =>
                {
                    var bonuses = new BuildingBonusesContext();
                    using (var user = AppModel.ReadUser())
                    {
                        var building = user.Sector.GetBuilding(8100);
                        // The current-level and next-level flags are combined with |, as bit
                        // flags.
                        bonuses.Set(building, building.Level, BuildingBonusHelper.BuildingBonusType.CurrentLevel | BuildingBonusHelper.BuildingBonusType.NextLevel);
                    }
                    bonuses.OnBonusesDescriptionClick();
                }));
                var details = ((BaseView<BonusesPopupContext>)popup).Context;

                Assert.EndsWith("Command Center", details.BuildingName.Value);
                Assert.Equal(new[] { 1, 2, 3 }, details.TwoColumnBonuses.Select(r => r.BonusLevel.Value).ToArray());
                // Only the second row is highlighted, which is the level the added building stands
                // at.
                Assert.Equal(new[] { false, true, false }, details.TwoColumnBonuses.Select(r => r.NeedHighlight.Value).ToArray());
                // The second row's bonus is the second of the three listed values, 10%.
                Assert.EndsWith("10%", details.TwoColumnBonuses.ElementAt(1).FirstBonus.Value);
                Assert.Empty(details.OneColumnBonuses);
            }
            finally
            {
                // Teardown runs in the reverse order of setup: the building is removed before its
                // type.
                World.Edit(u => u.RawGameData.Sector.SectorScene.SceneObjects.RemoveAll(b => b.Id == 8100));
                World.Static(s =>
                {
                    s.SceneObjectTypes.RemoveAll(t => t.Id == 100);
                    // If no type 100 existed before, nothing is put back, and the static data ends
                    // without one.
                    if (kept != null)
                    {
                        s.SceneObjectTypes.Add(kept);
                    }
                });
            }
        }

        [Fact]
        public void ThePackDetailsShowTheCrystalsTheFirstItemLargeAndTheOtherItemsAsRows()
        {
            List<IapProduct> products = null;
            // Two item types, Shield and Boost, for the pack's bonuses to name.
            ItemsCmdTests.AddItemType("{'i':9601,'v':17,'g':{'n':{'c':'Shield'}}}");
            ItemsCmdTests.AddItemType("{'i':9602,'v':17,'g':{'n':{'c':'Boost'}}}");
            SignedInSession.Run(() =>
            {
                // Keeps the products list so the finally block can put it back; the replacement
                // holds only the product the quest points at.
                products = AppModel.Payments.Products;
                AppModel.Payments.Products = new List<IapProduct> { "{'i':'pack.1','g':300,'a':4.99,'p':2}".FromJsonStr<IapProduct>(false) };
            });
            try
            {
                // As the bank's entry of a quest's item pack does: the offer, then its details button.
                var popup = OpenedBy(AppViewModel.Alerts, PopupType.BankItemPackDetailsPopup, () => SignedInSession.Run(() =>
                {
                    var pack = new BankItem();
                    // The quest ties the offer to product pack.1 and gives three bonus entries,
                    // two of them Shield.
                    Assert.True(pack.Set(new DiscountQuestData
                    {
                        DepositDiscount = new QuestDepositDiscount { ProductId = "pack.1", KindId = DiscountKindId.ItemsDiscount },
                        Bonuses = "{'.b':[{'i':9601,'c':2},{'i':9602,'c':5},{'i':9601,'c':1}]}".FromJsonStr<QuestBonuses>(false),
                        Name = "{'c':'Starter pack'}".FromJsonStr<LocalizedText>(false)
                    }, 0));
                    pack.OnDetailsClick();
                }));
                var details = ((BaseView<BankItemPackDetailsContext>)popup).Context;

                Assert.Equal("Starter pack", details.DetailsPopupHeaderText.Value);
                // The first item shows the product's crystals, 300.
                Assert.Equal("300", details.FirstItemDescription.Value);
                Assert.Equal("4.99 USD", details.PriceLabel.Value);
                Assert.Equal("Shield", details.SecondItemDescription.Value);
                // The two Shield entries add up to 2 + 1 = 3 on the large second item, which
                // leaves Boost as the only row.
                Assert.Equal(3, details.SecondItemEntity.ItemsCount.Value);
                Assert.Equal(new[] { "Boost" }, details.DetailsItems.Select(i => i.ItemDescription.Value).ToArray());
            }
            finally
            {
                SignedInSession.Run(() => AppModel.Payments.Products = products);
                // Removes both item types that AddItemType added, by their ids.
                World.Static(s => s.ItemsData.Items.RemoveAll(t => t.Id == 9601 || t.Id == 9602));
            }
        }

        /// <summary>
        /// The popup of the type that the program opens on the popup manager while the action runs.
        /// </summary>
        private static IPopupState OpenedBy(PopupManager popups, PopupType type, Action action)
        {
            // Written by the handler and polled by the wait below.
            IPopupState popup = null;
            Action<IPopupState> onChanged = p =>
            {
                // Only an opening of the wanted type is kept; other popups and closings are
                // ignored, and a later matching opening replaces an earlier one.
                if (p.Type == type && p.IsOpened)
                {
                    popup = p;
                }
            };
            // The handler is attached inside the session and before the action runs, so an opening
            // during the action is not missed.
            SignedInSession.Run(() => popups.PopupChanged += onChanged);
            try
            {
                action();
                SignedInSession.StepUntil(() => popup != null, type + " to open");
            }
            finally
            {
                // Detached in finally, so a timeout in the wait does not leave the handler
                // attached to the next test's popups.
                SignedInSession.Run(() => popups.PopupChanged -= onChanged);
            }
            SignedInSession.StepFrames(1);
            return popup;
        }
    }
}
