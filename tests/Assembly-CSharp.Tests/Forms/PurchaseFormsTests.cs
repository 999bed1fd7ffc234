/*
 * Checks three purchase flows from the view model down to the request the session records. Fake
 * server answers are queued with SetNextAnswer before the action, the action runs inside
 * SignedInSession.Run, and StepUntil waits for the answer or a new call to show up. Sent then
 * reads the body of the latest recorded call of a method. Static data and the user's resources are
 * first set to known amounts, and the static artifact data is put back in a finally block so later
 * tests see the usual values.
 */
using System;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.BuildingInfo;
using Assets.ViewModel.Base.Forms.PromoQuests;
using Assets.ViewModel.Base.Popups;
using Assets.ViewModel.Base.TDR.Popups;
using Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Assembly_CSharp.Tests.Forms
{
    /// <summary>
    /// The treasure chests of a discount quest, the artifact slot purchase and a building upgrade
    /// that buys its missing resources for crystals.
    /// </summary>
    public class PurchaseFormsTests : FormJobs
    {
        /// <summary>
        /// Returns the "o" member of the JSON body of the latest recorded call to method; the
        /// assertions read their fields from it.
        /// </summary>
        private static JToken Sent(string method)
        {
            return JToken.Parse(SignedInSession.LastCall(method).Body)["o"];
        }

        [Fact]
        public void AChestOfTheTreasureFormOpensOnTheServerAndShowsItsDiscount()
        {
            // Queued before the click, so the open request is answered with success and a discount
            // of 30.
            SignedInSession.SetNextAnswer("OpenTreasureBox", "{\"s\":true,\"d\":30}");
            var treasure = OpenForm<TreasureContext>(FormType.TreasureForm, new TreasureContext.State(7001));

            // Clicks the second chest; its index goes out as 1.
            SignedInSession.Run(() => treasure.OnChestClicked2());
            SignedInSession.StepUntil(() => treasure.DiscountPercent2.Value == "30%", "the chest's discount");

            // The chest index is sent as b, and the form's state id 7001 as p.
            Assert.Equal(1, (int)Sent("OpenTreasureBox")["b"]);
            Assert.Equal(7001, (int)Sent("OpenTreasureBox")["p"]);
            Assert.True(treasure.WasOpened.Value);
            // Only the clicked chest shows as open, and the other two are disabled.
            Assert.Equal((int)TreasureContext.ChestState.ChestOpen, treasure.ChestState2.Value);
            Assert.Equal((int)TreasureContext.ChestState.ChestDisable, treasure.ChestState1.Value);
            Assert.Equal((int)TreasureContext.ChestState.ChestDisable, treasure.ChestState3.Value);
            // The opening's animation ends on its timer, which then reaches the main thread.
            SignedInSession.StepUntil(() => treasure.AnimationDone.Value, "the chest's animation to end");
        }

        [Fact]
        public void AnActiveArtifactSlotCostsTheStaticCrystalPriceAndIsBoughtAtIt()
        {
            // Kept for the finally block, since StaticData.Current is shared by every test in the
            // session.
            var artifactData = SignedInSession.Run(() => StaticData.Current.ArtifactData);
            // Sets the active slot price to 30 crystals; slot.Price reads it back below.
            SignedInSession.Run(() => StaticData.Current.ArtifactData = "{\"y\":30,\"p\":10,\"r\":{}}".FromJsonStr<StaticArtifactData>());
            try
            {
                SignedInSession.Run(() =>
                {
                    // Adds only the difference, so the user holds exactly 100 crystals whatever
                    // the start; money is left as it is.
                    using (var user = AppModel.EditUser())
                        user.Resources.Add(new Resources(100 - user.Resources.Raw.GoldMoney, 0));
                });
                // Slot 2 is one of the six active slots.
                var slot = OpenPopup<ArtifactBuySlotContext>(AppViewModel.OverlayForms, PopupType.ArtifactBuySlotPopup, new ArtifactBuySlotContext.State(2));

                Assert.Equal(30, slot.Price.Resources.GoldMoney);
                Assert.True(slot.IsGoldPrice.Value);
                Assert.Equal(100, slot.YourCrystals.Value);
                // 100 crystals cover the price of 30.
                Assert.True(slot.IsEnoughCrystals.Value);

                // The earlier call, if any, lets StepUntil tell when a new BuyActiveSlot request
                // has been recorded.
                var before = SignedInSession.LastCall("BuyActiveSlot");
                SignedInSession.Run(() => slot.OnOpenClicked());
                SignedInSession.StepUntil(() => SignedInSession.LastCall("BuyActiveSlot") != before, "the slot to be bought");
                Assert.Equal(2, (int)Sent("BuyActiveSlot")["i"]);
                // The request carries slot index 2 and the price of 30 crystals.
                Assert.Equal(30, (double)Sent("BuyActiveSlot")["p"]["g"]);
            }
            finally
            {
                // Puts back the artifact data read before the test, even if an assertion failed.
                SignedInSession.Run(() => StaticData.Current.ArtifactData = artifactData);
            }
        }

        [Fact]
        public void AnUpgradeBuysOnlyTheMissingResourcesForCrystals()
        {
            // 100 of the hospital's 200 money for level 2, and 50 crystals beside.
            EditUser(u => u.Resources.Add(new Resources(50 - u.Resources.Raw.GoldMoney, 100 - u.Resources.Raw.Money)));
            // Building 152 is the one whose info form the tap below opens.
            var hospital = FormSteps.Building(152);
            var info = Tap<BuildingInfoContext>(hospital, FormType.BuildingInfoForm);
            // The upgrade's action raises an alert that offers to buy the shortfall.
            var box = OpenPopupBy<AlertPopupContext>(AppViewModel.Alerts, PopupType.AlertPopup, info.BuildingInfo.UpgradeObject.OnActionClick);

            // The shortfall is 200 - 100 = 100 money and no crystals.
            Assert.Equal(new Resources(0, 100), box.Resources.Resources);
            // The first button prices the 100 missing money at 1 crystal.
            Assert.Equal("1", box.Buttons[0].GoldMoney.Value.Value);
            var before = SignedInSession.LastCall("Buy");
            SignedInSession.Run(box.Buttons[0].OnClick);
            // Money is not read here: at no money, a normalization tick may already disband a trooper.
            Assert.Equal(49, ReadUser(u => u.Resources.Raw.GoldMoney));
            // Waits both for a new Buy call and for background game commands to be allowed again,
            // so the answer is applied before the model is read.
            SignedInSession.StepUntil(() => SignedInSession.LastCall("Buy") != before && AppModel.BackgroundGameCmdAllowed, "the server's answer");
            // Only the missing 100 money goes under .m, not the full 200.
            Assert.Equal(new Resources(0, 100), Sent("Buy")[".m"].ToString().FromJsonStr<Resources>(false));
            // At no money, the answer's normalization disbands a trooper for 50 money; 49 crystals stay.
            Assert.Equal(49, ReadUser(u => u.Resources.Raw.GoldMoney));
        }
    }
}
