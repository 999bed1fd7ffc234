/*
 * Checks the boost popup and the action panel's boost row. The production test adds two items to
 * the static data and the user, opens the popup for credits and checks that only the item whose
 * boost type matches the resource is listed and that using it sends its id; the construction test
 * lets a short upgrade be boosted from the row and checks that a long one opens the popup instead
 * of sending another boost. Every change to static data or the user is undone in a finally block,
 * since the model is shared with other tests.
 */
using System.Collections.Generic;
using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.Model.Base.Gameplay.Units;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Controls.MainScene.ActionPanel;
using Assets.ViewModel.Base.Forms.Boost;
using Assets.ViewModel.Base.Forms.BuildingInfo;
using Assets.Views.Base.Controls.MainScene.Navigation;
using Json;
using Xunit;
using static Assembly_CSharp.Tests.Forms.FormSteps;

namespace Assembly_CSharp.Tests.Forms
{
    /// <summary>
    /// The boost popup of a resource's production, opened as the senate's statistics open it.
    /// </summary>
    public class BoostPopupsTests : FormJobs
    {
        [Fact]
        public void TheProductionBoostListsTheItemsThatBoostItsResourceAndActivatesOne()
        {
            // Item 9631 boosts the credits by 25, item 9632 only the uranium; the user holds both.
            var items = new List<ItemType>
            {
                "{'i':9631,'v':14,'a':true,'g':{'d':{'c':'Credits boost'}},'s':{'p':{'g':20}},'n':{'r':{'m':25},'d':3600}}".Replace('\'', '"').FromJsonStr<ItemType>(false),
                "{'i':9632,'v':14,'a':true,'g':{'d':{'c':'Uranium boost'}},'s':{'p':{'g':20}},'n':{'r':{'u':25},'d':3600}}".Replace('\'', '"').FromJsonStr<ItemType>(false)
            };
            // The original arrays are kept to be put back in the finally block.
            ResourceMiningBoostType[] boostTypes = null;
            StaticItemsData itemsData = null;
            EditStatic(s =>
            {
                boostTypes = s.ResourceMiningBoostTypes;
                itemsData = s.ItemsData;
                s.ResourceMiningBoostTypes = new[]
                {
                    new ResourceMiningBoostType { BoostTypeId = BoostTypeId.ResourcesMoney, Percentage = 25, ItemId = 9631 },
                    new ResourceMiningBoostType { BoostTypeId = BoostTypeId.ResourcesUranium, Percentage = 25, ItemId = 9632 }
                };
                // A new StaticItemsData with a new list, so the saved one keeps the original items
                // untouched.
                s.ItemsData = new StaticItemsData { Items = itemsData.Items.Concat(items).ToList() };
            });
            EditUser(u =>
            {
                // Two of the credits item, so the popup's count must read 2.
                u.Items.AddItem(9631, 2);
                u.Items.AddItem(9632);
            });
            try
            {
                var boost = OpenPopup<BoostContext>(AppViewModel.OverlayForms, PopupType.BoostPopup, new BoostContext.State(ResourceTypeId.Money));

                Assert.Equal(BoostContext.BoostFormat.Production, boost.BoostType.Value);
                Assert.Equal(BoostContext.BoostResource.Money, boost.ProductionType.Value);
                // Only 9631 is listed: its boost type is the money one, while 9632's is uranium.
                var item = Assert.Single(boost.Boosts);
                Assert.Equal("Credits boost", item.Name.Value);
                Assert.Equal(2, item.Count.Value);

                // Sent runs the use on the main thread and waits for a new ActivateItem call; the
                // item id sits in the body's "o".
                Assert.Equal(9631, (int)Newtonsoft.Json.Linq.JToken.Parse(Sent("ItemsManager.ActivateItem", item.OnUseItem).Body)["o"]["i"]);
            }
            finally
            {
                // The items added to the user are removed, as the static types they point to go
                // away next.
                EditUser(u => u.RawGameData.ItemsData.Items.RemoveAll(i => i.Id == 9631 || i.Id == 9632));
                EditStatic(s =>
                {
                    s.ResourceMiningBoostTypes = boostTypes;
                    s.ItemsData = itemsData;
                });
            }
        }

        [Fact]
        public void AConstructionRowPastTheFreeBoostOpensTheBoostPopup()
        {
            // The gate's upgrade (two minutes) is boosted free from the action panel's row; the
            // hospital's, made four hours long, is past the free boost's five minutes.
            EditStatic(s => s.SceneObjectTypes.Single(t => t.Id == 152).SaleableInfo.LevelInfos[1].ConstructionSeconds = 14400);
            try
            {
                var row = ((ActionPanelContext)SceneContext<ActionPanelView>()).ConstructionAction;
                // Opens the gate's info form and presses its upgrade, as the user would.
                SignedInSession.Run(OpenForm<BuildingInfoContext>(FormType.BuildingInfoForm, new BuildingInfoContext.State(Building(202))).BuildingInfo.UpgradeObject.OnActionClick);
                SignedInSession.StepUntil(() => row.BoostKind.Value == 2, "the gate's free boost");
                // Pressing the row's boost sends the gate's BuyBoost.
                Sent("BuyBoost", row.OnBoostPressed);
                // The forms are closed on each step, as the boost may open or leave one, until the
                // gate reaches level 2.
                SignedInSession.StepUntil(() =>
                {
                    AppViewModel.Forms.CloseSync();
                    return AppViewModel.Forms.FormsCount == 0 && Commands.Alliances.AllianceCalls.ReadHere(u => u.Sector.GetBuildingByType(202).Level == 2);
                }, "the gate to be built and its form closed");
                SignedInSession.Run(OpenForm<BuildingInfoContext>(FormType.BuildingInfoForm, new BuildingInfoContext.State(Building(152))).BuildingInfo.UpgradeObject.OnActionClick);
                // Waits until the row tracks the hospital's upgrade rather than the finished
                // gate's.
                SignedInSession.StepUntil(() => row.ProgressText.Value.StartsWith("Hospital"), "the hospital's row");

                // The last BuyBoost is kept to show that the next press sends none.
                var boost = SignedInSession.LastCall("BuyBoost");
                OpenPopupBy<BoostContext>(AppViewModel.OverlayForms, PopupType.BoostPopup, row.OnBoostPressed);
                // The same call object means the press opened the popup without buying a boost.
                Assert.Same(boost, SignedInSession.LastCall("BuyBoost"));
                Assert.Equal(50, ReadUser(u => u.Resources.Raw.GoldMoney));
            }
            finally
            {
                // Puts back the two minutes that the test expects the hospital's level to have.
                EditStatic(s => s.SceneObjectTypes.Single(t => t.Id == 152).SaleableInfo.LevelInfos[1].ConstructionSeconds = 120);
            }
        }

        [Fact]
        public void ACancelOnATroopsRowWhoseUnitHasArrivedDoesNothing()
        {
            // A unit that the user owns, for a row built on the main thread from the user's model.
            var row = SignedInSession.ReadUser(u => new ActionProgressTrackingContext(new Unit { UnitId = 9901, OwnerUserId = AppModel.UserId, TargetUserId = 1 }, u));

            // The row is enabled before the cancel and always disabled afterwards, so it is not
            // left listening.
            SignedInSession.Run(row.Enable);
            try
            {
                // There is no assert: the test passes unless the cancel throws.
                SignedInSession.Run(row.OnCancelPressed);
            }
            finally
            {
                SignedInSession.Run(row.Disable);
            }
        }
    }
}
