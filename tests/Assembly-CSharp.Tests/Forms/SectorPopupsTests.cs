/*
 * Each test builds the state a real caller hands a sector popup, opens the popup and checks what
 * it shows or does. The short-info test adds its own building type to the static data, so the name
 * and required level are known. The queue test passes 23 trooper units in cells of 10. The
 * purchase test sets the user's crystals on either side of a 30-crystal cost.
 */
using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Troops;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Popups;
using Json;
using Xunit;

namespace Assembly_CSharp.Tests.Forms
{
    /// <summary>
    /// The small popups of the sector: a required building's short info, a unit's queue cells and
    /// the confirmation of a crystal purchase.
    /// </summary>
    public class SectorPopupsTests : FormJobs
    {
        [Fact]
        public void ARequiredBuildingOpensItsShortInfoWithTheRequiredLevel()
        {
            EditStatic(data =>
            {
                // Any earlier type 161 is removed first, so the list holds a single entry with
                // that id.
                data.SceneObjectTypes.RemoveAll(t => t.Id == 161);
                // The JSON uses single quotes to avoid escaping, and they are swapped for double
                // quotes before parsing.
                data.SceneObjectTypes.Add("{'i':161,'n':{'c':'Radar tower'},'bi':{'g':4,'lc':[{},{},{}]},'si':{'lc':[{'p':{}},{'p':{}},{'p':{}}]},'gi':{'li':{'3':{'u':'radar_3'}}}}".Replace('\'', '"').FromJsonStr<SceneObjectType>(false));
            });
            var required = new RelatedObjItemContext();
            // This sets up the related-item context as a requirement of type 161 at level 3.
            SignedInSession.Run(() => required.Set(StaticData.GetObjectType(161), 3, false));

            // The popup is opened through the related item's own open-required handler, as a tap
            // on it would.
            var info = OpenPopupBy<ShortBuildingInfoPopupContext>(AppViewModel.Alerts, PopupType.ShortBuildingInfoPopup, required.OnOpenRequired);

            Assert.Equal(161, info.BuildingTypeId.Value);
            Assert.Equal(3, info.Level.Value);
            // The name is the type's name followed by the level in brackets. Only the start and
            // the end are checked.
            Assert.StartsWith("Radar tower (", info.Name.Value);
            Assert.EndsWith(" 3)", info.Name.Value);
        }

        [Fact]
        public void TheUnitQueueSplitsTheOrderedUnitsIntoFullCellsAndTheRest()
        {
            var trooper = SignedInSession.Run(() => StaticData.GetObjectType((int)TroopsTypeId.InfantryUnit1));
            // The state UnitShopContext.OnOpenCallback opens the popup with for merged order slots.
            var queue = OpenPopup<UnitQueueDetailsPopupContext>(AppViewModel.Popups, PopupType.UnitQueueDetailsPopup, new UnitQueueDetailsPopupContext.State
            {
                UnitSot = trooper, CellsCount = 3, TotalUnitsCount = 23, UnitsInOneCell = 10
            });

            // The three cells fit one line, so the popup is not multiline.
            Assert.Equal(3, queue.NumQueues.Value);
            Assert.False(queue.IsMultiline.Value);
            // 23 units at 10 to a cell make two full cells of 10 and a last one of 3.
            Assert.Equal(new long[] { 10, 10, 3 }, queue.QueueBlocks.Select(c => c.TotalCount.Value));
        }

        [Fact]
        public void APurchaseIsConfirmedOnlyWhenTheUserHasTheCrystals()
        {
            // The user has 40 crystals, enough for the 30-crystal cost.
            EditUser(user => user.Resources.Raw.GoldMoney = 40);
            var bought = 0;
            var cost = new Resources { GoldMoney = 30 };

            var confirm = OpenPopup<PurchaseConfirmationContext>(AppViewModel.Popups, PopupType.PurchaseConfirmationPopup, new PurchaseConfirmationContext.State { Resources = cost, OnOkClick = () => bought++ });
            // With enough crystals, confirming runs OnOkClick once.
            SignedInSession.Run(confirm.OnClick);
            Assert.Equal(1, bought);
            // The test waits for the popup layer to close before opening the popup again.
            SignedInSession.StepUntil(() => AppViewModel.Popups.OpenedPopupType == null, "the confirmation to close");

            // 20 crystals is below the cost of 30.
            EditUser(user => user.Resources.Raw.GoldMoney = 20);
            confirm = OpenPopup<PurchaseConfirmationContext>(AppViewModel.Popups, PopupType.PurchaseConfirmationPopup, new PurchaseConfirmationContext.State { Resources = cost, OnOkClick = () => bought++ });
            SignedInSession.Run(confirm.OnClick);
            // Without enough crystals, confirming does not run OnOkClick, so the count stays at 1.
            Assert.Equal(1, bought);
        }
    }
}
