/*
 * Checks that the buy, sell and activate item commands change the signed-in user's gold and item
 * stock by what the server answers rather than by the static prices, and that a buy the server
 * faults leaves the model as it was. Each test first puts its own item type into the static data
 * through AddItemType, then sets the user's model and the next server answer, executes the command
 * on the session and reads back both the sent value and the model.
 */
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Gameplay.Items.Commands;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Static;
using Json;
using Xunit;

namespace Assembly_CSharp.Tests.Commands.World
{
    /// <summary>
    /// Tests of the same collection share the signed-in model and so never run at the same time.
    /// </summary>
    [Collection("Shared model state")]
    public class ItemsCmdTests : KeepsUserResources
    {
        [Fact]
        public void BuyItemPutsTheItemInStockAtTheServerPriceAndTakesItAllBackOnAFault()
        {
            // The static price is 10 gold but the answer below charges 8, so gold goes 100 to 92,
            // not 90, while the static price stays 10.
            AddItemType("{\"i\":9501,\"v\":17,\"g\":{},\"s\":{\"p\":{\"g\":10}}}");
            World.Edit(u => u.Resources.Raw.GoldMoney = 100);
            SignedInSession.SetNextAnswer("ItemsManager.BuyItem", "{\"p\":{\"g\":8}}");

            Assert.True(SignedInSession.Execute(() => new BuyItemCmd(9501)));

            Assert.Equal(9501, (int)World.Sent("ItemsManager.BuyItem")["i"]);
            Assert.Equal(92, World.Read(u => u.Resources.Raw.GoldMoney));
            Assert.Equal(1, World.Read(u => u.Items.GetItemsCount(9501)));
            Assert.Equal(10, SignedInSession.Run(() => StaticData.Current.GetItemType(9501).SaleableInfo.Price.GoldMoney));

            // The second buy is answered with a fault: the command reports false, and gold and
            // stock read 92 and 1 as after the first buy.
            SignedInSession.SetNextFault("ItemsManager.BuyItem", ErrorCode.Unknown, "no");
            Assert.False(SignedInSession.Execute(() => new BuyItemCmd(9501)));
            Assert.Equal(92, World.Read(u => u.Resources.Raw.GoldMoney));
            Assert.Equal(1, World.Read(u => u.Items.GetItemsCount(9501)));
        }

        [Fact]
        public void BuyingAndActivatingAnItemWithoutAnActivationTextEndsAtTheServerPrice()
        {
            // A construction pack for 10 gold whose graphics give no activation text.
            AddItemType("{\"i\":9504,\"v\":17,\"g\":{},\".cp\":2,\"s\":{\"p\":{\"g\":10}}}");
            // Item 2300 is counted before the buy, since the user may already hold some.
            AddItemType("{\"i\":2300,\"v\":1}");
            World.Edit(u => u.Resources.Raw.GoldMoney = 100);
            var boosts = World.Read(u => u.Items.GetItemsCount(2300));
            SignedInSession.SetNextAnswer("ItemsManager.BuyItem", "{\"p\":{\"g\":8}}");

            // The second argument asks for the bought pack to be activated as well, which adds its
            // two boosts.
            Assert.True(SignedInSession.Execute(() => new BuyItemCmd(9504, true)));

            Assert.Equal(92, World.Read(u => u.Resources.Raw.GoldMoney));
            Assert.Equal(boosts + 2, World.Read(u => u.Items.GetItemsCount(2300)));
        }

        [Fact]
        public void SellItemTakesTheItemAndCreditsWhatTheServerPaid()
        {
            // The user starts with no gold and two items; the server pays 3, so gold ends at 3 and
            // one item is left.
            AddItemType("{\"i\":9502,\"v\":17,\"s\":{\"p\":{\"g\":10},\"sp\":{\"g\":4}}}");
            World.Edit(u =>
            {
                u.Resources.Raw.GoldMoney = 0;
                u.Items.AddItem(new ItemObject(9502, 2));
            });
            SignedInSession.SetNextAnswer("ItemsManager.SellItem", "{\"g\":3}");

            Assert.True(SignedInSession.Execute(() => new SellItemCmd(9502)));

            Assert.Equal(9502, (int)World.Sent("ItemsManager.SellItem")["i"]);
            Assert.Equal(3, World.Read(u => u.Resources.Raw.GoldMoney));
            Assert.Equal(1, World.Read(u => u.Items.GetItemsCount(9502)));
        }

        [Fact]
        public void ActivateItemUsesTheItemUp()
        {
            // A construction pack: its activation stocks that many construction boosts (2300).
            AddItemType("{\"i\":9503,\"v\":17,\"a\":true,\".cp\":3}");
            AddItemType("{\"i\":2300,\"v\":1}");
            World.Edit(u => u.Items.AddItem(new ItemObject(9503)));
            // Read first, so the check adds the pack's three to whatever boosts the user already
            // held.
            var boosts = World.Read(u => u.Items.GetItemsCount(2300));

            Assert.True(SignedInSession.Execute(() => new ActivateItemCmd(9503)));

            Assert.Equal(9503, (int)World.Sent("ItemsManager.ActivateItem")["i"]);
            Assert.Equal(0, World.Read(u => u.Items.GetItemsCount(9503)));
            Assert.Equal(boosts + 3, World.Read(u => u.Items.GetItemsCount(2300)));
        }

        [Fact]
        public void UndoingACappedWorkerItemTakesAwayOnlyTheWorkersItAdded()
        {
            // Built in code rather than static data; the undo, given the activation's own result,
            // must bring the worker count back to what it was.
            var item = new ItemType { Id = 9505, KindId = ItemKindId.ConstructionWorker, ConstructionWorkers = 50 };
            var count = World.Read(u => u.ConstructionData.ConstructionWorkersCount);

            World.Edit(u => u.Items.UndoActivateItem(u.Items.ActivateItem(item)));

            Assert.Equal(count, World.Read(u => u.ConstructionData.ConstructionWorkersCount));
        }

        /// <summary>
        /// Removing any type with the same id before adding keeps a single type per id, whichever
        /// test added it first.
        /// </summary>
        internal static void AddItemType(string json)
        {
            var type = json.FromJsonStr<ItemType>(false);
            World.Static(s =>
            {
                s.ItemsData.Items.RemoveAll(t => t.Id == type.Id);
                s.ItemsData.Items.Add(type);
            });
        }
    }
}
