/*
 * Tests the hero craft and material commands on the hero built by HeroCmdTests.Setup, giving each
 * test its own material counts or craft order. Order builds a craft order as JSON, which is either
 * parsed back onto the hero or served as the scripted answer. Successful commands apply the
 * answer's price, materials and experience. A fault makes Execute return false and leaves the
 * hero's order, gold and material counts as they were. Material counts are arrays of six, one
 * count per grade.
 */
using System;
using System.Collections.Generic;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Hero.Commands;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Static;
using Json;
using Xunit;

namespace Assembly_CSharp.Tests.Commands.World
{
    [Collection("Shared model state")]
    public class HeroCraftCmdTests : KeepsUserResources
    {
        [Fact]
        public void BeginItemCraftTakesTheMaterialsAndTheServerPriceAndKeepsTheOrder()
        {
            // One material 9621 of grade 0, the grade the recipe's order selects.
            HeroCmdTests.Setup(h => h.CraftMaterials.MaterialGradesByType[9621] = new[] { 1, 0, 0, 0, 0, 0 });
            // The answer is an order finishing in ten minutes at 8 gold, below the recipe's static
            // 10.
            SignedInSession.SetNextAnswer("HeroManager.BeginItemCraft", Order(DateTime.UtcNow.AddMinutes(10), 8));

            Assert.True(SignedInSession.Execute(() => new BeginItemCraftCmd(9611, new Dictionary<int, List<int>> { { 9621, new List<int> { 0 } } })));

            var sent = World.Sent("HeroManager.BeginItemCraft");
            Assert.Equal(9611, (int)sent["r"]);
            // Materials go out keyed by type as a string, each with the chosen grade indices.
            Assert.Equal(0, (int)sent["m"]["9621"][0]);
            Assert.Equal(9611, World.Read(u => u.Hero.CurrentCraftOrder.RecipeId));
            Assert.Equal(92, World.Read(u => u.Resources.Raw.GoldMoney));
            // Spending the only grade-0 material removes the whole entry for the type rather than
            // leaving zeros.
            Assert.False(World.Read(u => u.Hero.CraftMaterials.MaterialGradesByType.ContainsKey(9621)));
            // The recipe's own price stays as it is.
            Assert.Equal(10, SignedInSession.Run(() => StaticData.Current.HeroData.GetRecipe(9611).CraftPrice.GoldMoney));
        }

        [Fact]
        public void CancelItemCraftRefundsTheServerAmountAndGivesTheMaterialsBack()
        {
            HeroCmdTests.Setup(h => h.CraftFactory.CurrentCraftOrder = Order(DateTime.UtcNow.AddMinutes(10), 10).FromJsonStr<CraftOrder>(false));
            // The answer refunds 6 gold, not the order's 10, and gives back one material of grade
            // 2.
            SignedInSession.SetNextAnswer("HeroManager.CancelItemCraft", "{\"p\":{\"g\":6},\"m\":{\"9621\":[2]}}");

            Assert.True(SignedInSession.Execute(() => new CancelItemCraftCmd()));

            // Only checks that the call went out.
            Assert.NotNull(SignedInSession.LastCall("HeroManager.CancelItemCraft"));
            Assert.Null(World.Read(u => u.Hero.CurrentCraftOrder));
            // 100 + 6 = 106 gold.
            Assert.Equal(106, World.Read(u => u.Resources.Raw.GoldMoney));
            Assert.Equal(1, World.Read(u => u.Hero.CraftMaterials.MaterialGradesByType[9621][2]));
        }

        [Fact]
        public void ARefusedCancelKeepsTheOrderAndTheMaterialsTheUserHas()
        {
            HeroCmdTests.Setup(h =>
            {
                h.CraftMaterials.MaterialGradesByType[9621] = new[] { 1, 0, 0, 0, 0, 0 };
                h.CraftFactory.CurrentCraftOrder = Order(DateTime.UtcNow.AddMinutes(10), 10).FromJsonStr<CraftOrder>(false);
            });
            // The next call fails, so Execute returns false below.
            SignedInSession.SetNextFault("HeroManager.CancelItemCraft", ErrorCode.Unknown, "no");

            Assert.False(SignedInSession.Execute(() => new CancelItemCraftCmd()));

            Assert.NotNull(World.Read(u => u.Hero.CurrentCraftOrder));
            Assert.Equal(100, World.Read(u => u.Resources.Raw.GoldMoney));
            Assert.Equal(new[] { 1, 0, 0, 0, 0, 0 }, World.Read(u => u.Hero.CraftMaterials.MaterialGradesByType[9621]));
        }

        [Fact]
        public void TakeCraftedItemPutsTheItemInTheInventoryAndEndsTheOrder()
        {
            // The order finished a minute ago, so the item can be taken.
            HeroCmdTests.Setup(h => h.CraftFactory.CurrentCraftOrder = Order(DateTime.UtcNow.AddMinutes(-1), 10).FromJsonStr<CraftOrder>(false));
            var experience = World.Read(u => u.Hero.Experience);
            // The answer holds the crafted item (id 73, sorting id 4) and 3 experience.
            SignedInSession.SetNextAnswer("HeroManager.TakeCraftedItem", "{\"i\":{\"i\":73,\"t\":9601,\"d\":100,\"s\":4},\"x\":3}");

            Assert.True(SignedInSession.Execute(() => new TakeCraftedItemCmd()));

            Assert.Equal(4, World.Read(u => u.Hero.Inventory.GetHeroItemByObjectId(73).SortingId));
            Assert.Equal(experience + 3, World.Read(u => u.Hero.Experience));
            Assert.Null(World.Read(u => u.Hero.CurrentCraftOrder));
        }

        [Fact]
        public void SellMaterialTakesTheMaterialsForTheServerPrice()
        {
            HeroCmdTests.Setup(h => h.CraftMaterials.MaterialGradesByType[9621] = new[] { 0, 3, 0, 0, 0, 0 });
            var silver = World.Read(u => u.Resources.Raw.Silver);
            SignedInSession.SetNextAnswer("HeroManager.SellMaterial", "{\".s\":6}");

            // Sells 2 of the 3 grade-1 materials, leaving 3 - 2 = 1; the answer adds 6 silver.
            Assert.True(SignedInSession.Execute(() => new SellMaterialCmd(9621, 1, 2)));

            var sent = World.Sent("HeroManager.SellMaterial");
            Assert.Equal(new[] { 9621, 1, 2 }, new[] { (int)sent["m"], (int)sent["g"], (int)sent["c"] });
            Assert.Equal(1, World.Read(u => u.Hero.CraftMaterials.MaterialGradesByType[9621][1]));
            Assert.Equal(silver + 6, World.Read(u => u.Resources.Raw.Silver));
        }

        [Fact]
        public void UpgradeMaterialMergesFourIntoOneOfTheNextGradeAndUndoesItOnAFault()
        {
            HeroCmdTests.Setup(h => h.CraftMaterials.MaterialGradesByType[9621] = new[] { 8, 0, 0, 0, 0, 0 });
            var experience = World.Read(u => u.Hero.Experience);
            SignedInSession.SetNextAnswer("HeroManager.UpgradeMaterial", "5");

            // Merges 4 grade-0 materials into one of grade 1, turning 8, 0 into 4, 1. The answer
            // "5" is the experience gained.
            Assert.True(SignedInSession.Execute(() => new UpgradeMaterialCmd(9621, 0, 4)));

            Assert.Equal(4, (int)World.Sent("HeroManager.UpgradeMaterial")["c"]);
            Assert.Equal(new[] { 4, 1, 0, 0, 0, 0 }, World.Read(u => u.Hero.CraftMaterials.MaterialGradesByType[9621]));
            Assert.Equal(experience + 5, World.Read(u => u.Hero.Experience));

            SignedInSession.SetNextFault("HeroManager.UpgradeMaterial", ErrorCode.Unknown, "no");
            // A fault on the same upgrade leaves the counts at 4, 1 rather than 0, 2.
            Assert.False(SignedInSession.Execute(() => new UpgradeMaterialCmd(9621, 0, 4)));
            Assert.Equal(new[] { 4, 1, 0, 0, 0, 0 }, World.Read(u => u.Hero.CraftMaterials.MaterialGradesByType[9621]));
        }

        [Fact]
        public void DisassembleItemTurnsTheItemIntoTheMaterialTheServerGave()
        {
            HeroCmdTests.Setup(h => h.Inventory.HeroItems.Add(HeroCmdTests.Item(74, 100)));
            SignedInSession.SetNextAnswer("HeroManager.DisassembleItem", "{\"m\":9621,\"g\":2}");

            // Runs the command by its full type name; the id is passed as a long.
            Assert.True(World.ExecuteHidden("Assets.Model.Base.Gameplay.Hero.Commands.DisassembleItemCmd", 74L));

            Assert.Equal(74, (long)World.Sent("HeroManager.DisassembleItem"));
            Assert.Empty(World.Read(u => u.Hero.HeroItems));
            // The answer names material 9621 at grade 2, so that count goes from 0 to 1.
            Assert.Equal(1, World.Read(u => u.Hero.CraftMaterials.MaterialGradesByType[9621][2]));
        }

        /// <summary>
        /// An order of the helmet recipe from one material of the first grade, started now.
        /// </summary>
        private static string Order(DateTime finish, double gold)
        {
            // Serialized so the same order can be served as a scripted answer or parsed back into
            // the hero's current order.
            return new CraftOrder
            {
                RecipeId = 9611,
                Price = Resources.FromGoldMoney(gold),
                SelectedMaterialGradesByType = new Dictionary<int, List<int>> { { 9621, new List<int> { 0 } } },
                ConstructionStartTime = DateTime.UtcNow,
                ConstructionFinishTime = finish
            }.ToJsonStr(false);
        }
    }
}
