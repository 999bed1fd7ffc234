/*
 * Tests the hero commands on a small static hero setup and a reset hero, both built by Setup; the
 * craft tests share Setup and Item. Each test adjusts the hero through Setup's edit and may script
 * the next server answer. It then executes one command and checks what was sent and how equipment,
 * inventory, gold, skills or troops changed. Prices and values in a scripted answer are the ones
 * applied, not the static ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.EntityEffects.Data;
using Assets.Model.Base.Gameplay.Hero.Commands;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Items.Data;
using Xunit;

namespace Assembly_CSharp.Tests.Commands.World
{
    [Collection("Shared model state")]
    public class HeroCmdTests : KeepsUserResources
    {
        [Fact]
        public void ChangeEquipmentItemPutsTheItemOnAndTakesItBackToTheInventory()
        {
            Setup(u => u.Inventory.HeroItems.Add(Item(71, 100)));

            Assert.True(SignedInSession.Execute(() => new ChangeEquipmentItemCmd(0, 71)));

            Assert.Equal(71, (long)World.Sent("HeroManager.ChangeEquipmentItem")["i"]);
            Assert.Equal(71, World.Read(u => u.Hero.Equipment.EquipmentSlots[0].Item.Id));
            Assert.Empty(World.Read(u => u.Hero.HeroItems));

            // Unequipping takes its answer as the item's sorting id once the item is back in the
            // inventory, which the last assertion reads as 5.
            SignedInSession.SetNextAnswer("HeroManager.ChangeEquipmentItem", "5");
            Assert.True(SignedInSession.Execute(() => new ChangeEquipmentItemCmd(0, null)));
            Assert.Null(World.Read(u => u.Hero.Equipment.EquipmentSlots[0].Item));
            Assert.Equal(5, World.Read(u => u.Hero.HeroItems.Single(i => i.Id == 71).SortingId));
        }

        [Fact]
        public void ChangeHeroSkinSpendsTheSkinItem()
        {
            // The skin item type must exist in static data before the user can hold any of it.
            ItemsCmdTests.AddItemType("{\"i\":5200,\"v\":1}");
            Setup(u => { });
            World.Edit(u => u.Items.AddItem(new ItemObject(5200, 2)));
            var items = World.Read(u => u.Items.GetItemsCount(5200));

            // Runs the command found by its full type name, passing skin id 2, which Setup's
            // static data lists.
            Assert.True(World.ExecuteHidden("Assets.Model.Base.Gameplay.Hero.Commands.ChangeHeroSkinCmd", 2));

            Assert.Equal(2, (int)World.Sent("HeroManager.ChangeSkin"));
            Assert.Equal(2, World.Read(u => u.Hero.HeroData.Skins.CurrentSkinId));
            // The count was read after two were added, so the change spends exactly one skin item.
            Assert.Equal(items - 1, World.Read(u => u.Items.GetItemsCount(5200)));
        }

        [Fact]
        public void RepairItemsMendsTheItemsForTheServerPrice()
        {
            Setup(u => u.Equipment.EquipmentSlots[0].Item = Item(72, 50));
            // The answer's 9 gold is charged rather than the static 20, so 100 - 9 = 91, and
            // durability goes from 50 back to 100.
            SignedInSession.SetNextAnswer("HeroManager.RepairItems", "{\"g\":9}");

            Assert.True(SignedInSession.Execute(() => new RepairItemsCmd(new List<long> { 72 }, null, true)));

            Assert.Equal(72, (long)World.Sent("HeroManager.RepairItems")["i"][0]);
            Assert.Equal(91, World.Read(u => u.Resources.Raw.GoldMoney));
            Assert.Equal(100, World.Read(u => u.Hero.Equipment.EquipmentSlots[0].Item.Durability));
        }

        [Fact]
        public void ResurrectHeroForGoldBringsTheHeroBackToTheTroops()
        {
            // A dead hero is not among the troops.
            Setup(u => u.State = HeroState.Dead);
            // Removes the troop entry under 9300, so the resurrection's return to the troops shows
            // as a count of 1.
            World.Edit(u => u.Troops.Get().CountByType.Remove(9300));

            // The 30 gold given is charged, 100 - 30 = 70; the final true goes out as "ig".
            Assert.True(SignedInSession.Execute(() => new ResurrectHeroCmd(Resources.FromGoldMoney(30), null, true)));

            Assert.True((bool)World.Sent("HeroManager.ResurrectHero")["ig"]);
            Assert.Equal(HeroState.InSector, World.Read(u => u.Hero.State));
            Assert.Equal(70, World.Read(u => u.Resources.Raw.GoldMoney));
            Assert.Equal(1, World.Read(u => u.Troops.Get().CountByType[9300]));
        }

        [Fact]
        public void UpgradeHeroSkillTakesTheLevelTheServerGaveForAPoint()
        {
            Setup(u => u.Skills.SkillPoints = 1);
            // The answer is the new skill level. The upgrade spends the only point, 1 - 1 = 0.
            SignedInSession.SetNextAnswer("HeroManager.UpgradeSkill", "1");

            Assert.True(SignedInSession.Execute(() => new UpgradeHeroSkillCmd(7101)));

            Assert.Equal(7101, (int)World.Sent("HeroManager.UpgradeSkill"));
            Assert.Equal(1, World.Read(u => u.Hero.Skills.GetSkillLevel(7101)));
            Assert.Equal(0, World.Read(u => u.Hero.Skills.SkillPoints));
        }

        /// <summary>
        /// Static hero data: a helmet (9601) repaired for 20 gold at full wear, its recipe (9611)
        /// from one material (9621) for 10 gold, skin 2; and a user with 100 gold whose hero
        /// is in the sector with one helmet slot, an empty inventory, craft factory and materials,
        /// changed then by the edit.
        /// </summary>
        internal static void Setup(Action<UserHeroData> edit)
        {
            World.Static(s =>
            {
                var hero = s.HeroData;
                // Each of the helmet's six grades costs 20 gold to repair and carries no effects.
                // The recipe below crafts the helmet from one material for 10 gold in ten minutes.
                hero.HeroItems = new List<HeroItemType>
                {
                    new HeroItemType { Id = 9601, KindId = HeroItemKindId.Helmet, RequiredHeroLevel = 1, GradeInfos = Enumerable.Range(0, 6).Select(g => new HeroItemGradeInfo { RepairPrice = Resources.FromGoldMoney(20), Effects = new List<EntityStatEffect>() }).ToArray() }
                };
                hero.RecipesByItemKindId = new Dictionary<HeroItemKindId, List<Recipe>>
                {
                    { HeroItemKindId.Helmet, new List<Recipe> { new Recipe { TypeId = 9611, AffectedItemKind = HeroItemKindId.Helmet, ApplicableToItemId = 9601, RequiredMaterials = new List<int> { 9621 }, CraftTime = TimeSpan.FromMinutes(10), CraftPrice = Resources.FromGoldMoney(10) } } }
                };
                // Material 9621 has six grades, each selling for 1 gold.
                hero.CraftMaterials = new List<CraftMaterialType>
                {
                    new CraftMaterialType { TypeId = 9621, GradeInfos = Enumerable.Range(0, 6).Select(g => new MaterialGradeInfo { SellPrice = Resources.FromGoldMoney(1) }).ToArray() }
                };
                hero.HeroSkins = new List<HeroSkinType> { new HeroSkinType { Id = 2 } };
                hero.CraftCancelTimeSeconds = 600;
            });
            World.Edit(u =>
            {
                // Resets the user side: hero in the sector, no craft order, an empty inventory
                // with room for ten items and ten weapons, one active helmet slot, no skin, no
                // materials, and no skills or points.
                u.Resources.Raw.GoldMoney = 100;
                var hero = u.RawGameData.HeroData;
                hero.State = HeroState.InSector;
                hero.CraftFactory.CurrentCraftOrder = null;
                hero.Inventory = new HeroInventory { HeroItems = new List<HeroItemObject>(), ItemsInventoryLimit = 10, WeaponsInventoryLimit = 10 };
                hero.Equipment = new HeroEquipment { EquipmentSlots = new List<HeroEquipmentSlot> { new HeroEquipmentSlot { SupportedItemKind = HeroItemKindId.Helmet, IsActive = true } } };
                hero.Skins = new HeroSkinData();
                hero.CraftMaterials = new HeroMaterials { MaterialGradesByType = new Dictionary<int, int[]>() };
                // Cleared so every skill starts at level 0, and the level read after an upgrade
                // comes only from the answer.
                hero.Skills.UpgradedSkills.Clear();
                hero.Skills.SkillPoints = 0;
                // Runs last so a test's change overrides these defaults.
                edit(hero);
            });
        }

        internal static HeroItemObject Item(long id, int durability)
        {
            // Every test item is a helmet of type 9601, so it fits the single equipment slot and
            // uses the static repair and recipe data.
            return new HeroItemObject { Id = id, TypeId = 9601, Durability = durability };
        }
    }
}
