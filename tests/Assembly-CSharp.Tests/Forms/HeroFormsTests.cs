/*
 * Gives every test the same hero. The constructor swaps the static hero data for the small
 * catalogue built by StaticHero and rewrites the user's hero with SetHero, after saving each
 * public field of the hero data, its skills, the items, silver and sector skin; Dispose puts them
 * all back. Each test then opens one hero form or popup and checks values its view model derives
 * from this setup: experience within a level, repair cost, slot padding, material grades and
 * recipe counts. Some tests also capture the request a button sends, and one internal form is
 * opened and read by reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Hero;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.SectorScene;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.Model.Base.Gameplay.Troops;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.Hero;
using Assets.ViewModel.Base.Popups;
using Assets.ViewModel.Base.Popups.Hero;
using Xunit;

namespace Assembly_CSharp.Tests.Forms
{
    /// <summary>
    /// The hero's forms on a hero of level 1 with a half-worn rifle in hand, a shotgun, a spare
    /// rifle and a helmet in the inventory, two kinds of craft materials, 3 skill points, no skin
    /// chosen yet and 500 silver; the static hero data has its levels, skins, items, recipes and
    /// materials, in place of the stand-in's one of each.
    /// </summary>
    public class HeroFormsTests : FormJobs, IDisposable
    {
        /// <summary>
        /// Item type ids used both in the static catalogue and by the hero's items. Scrap and Wire
        /// are the two material type ids.
        /// </summary>
        private const int Rifle = 501;
        private const int Shotgun = 502;
        private const int Helmet = 503;
        private const int Scrap = 801;
        private const int Wire = 802;

        private StaticHeroData _savedStatic;
        /// <summary>
        /// Each public field of UserHeroData with the value it held, so Dispose can write the hero
        /// back field by field.
        /// </summary>
        private readonly Dictionary<FieldInfo, object> _savedHero = new Dictionary<FieldInfo, object>();
        /// <summary>
        /// Kept apart from the field copies: SetHero changes the skills object in place, so putting
        /// its reference back alone would keep the test's list and points.
        /// </summary>
        private List<Assets.Model.Base.Gameplay.Common.SceneObjects.SceneObject> _savedSkills;
        private int _savedSkillPoints;
        private double _savedSilver;
        private List<ItemObject> _savedItems;
        private UserCitySkinData _savedSectorSkin;

        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts from this hero and
        /// Dispose undoes it afterwards.
        /// </summary>
        public HeroFormsTests()
        {
            EditStatic(data =>
            {
                _savedStatic = data.HeroData;
                data.HeroData = StaticHero();
            });
            EditUser(user =>
            {
                var hero = user.Hero.HeroData;
                // The values are copied by reference: for object fields the restore puts back the
                // same object, not its earlier contents.
                foreach (var field in typeof(UserHeroData).GetFields())
                {
                    _savedHero[field] = field.GetValue(hero);
                }
                // The skills stay the user's own object, which the hero's skills wrapper holds.
                _savedSkills = hero.Skills.UpgradedSkills;
                _savedSkillPoints = hero.Skills.SkillPoints;
                SetHero(hero);
                _savedItems = user.RawGameData.ItemsData.Items;
                _savedSilver = user.Resources.Raw.Silver;
                user.Resources.Raw.Silver = 500;
                // No sector skin: the hero's effects read the current skin's defence.
                _savedSectorSkin = user.Sector.SkinData;
                user.Sector.SkinData = null;
            });
        }

        /// <summary>
        /// The new method hides FormJobs.Dispose. Since the class lists IDisposable again, xUnit
        /// calls this one, and it runs the base clean-up first.
        /// </summary>
        public new void Dispose()
        {
            base.Dispose();
            EditStatic(data => data.HeroData = _savedStatic);
            EditUser(user =>
            {
                foreach (var saved in _savedHero)
                {
                    // Writes each saved field onto the hero data object the user holds now.
                    saved.Key.SetValue(user.Hero.HeroData, saved.Value);
                }
                // Runs after the field loop, which has put back the original Skills object; its
                // list and points are then reset on that object.
                user.Hero.HeroData.Skills.UpgradedSkills = _savedSkills;
                user.Hero.HeroData.Skills.SkillPoints = _savedSkillPoints;
                user.RawGameData.ItemsData.Items = _savedItems;
                user.Resources.Raw.Silver = _savedSilver;
                user.Sector.SkinData = _savedSectorSkin;
            });
        }

        [Fact]
        public void TheHeroFormShowsTheLevelsExperienceAndRepairsTheWornEquipmentForItsSilver()
        {
            var hero = OpenForm<HeroContext>(FormType.HeroForm, new HeroContext.State());

            var tab = hero.MyHero;
            Assert.Equal(1, tab.LevelValue.Value);
            Assert.Equal(3, tab.SkillPointsAvailable.Value);
            // Level 1 runs from 50 to 200 experience points: 120 is 70 of its 150.
            Assert.Equal(70, tab.CurrentExperience.Value);
            Assert.Equal(150, tab.ExperienceOnTheLevel.Value);
            Assert.True(tab.RepairButtonIsAvailable.Value);

            // The rifle at half its durability costs half its 200 silver to repair.
            var alert = OpenPopupBy<AlertPopupContext>(AppViewModel.Alerts, PopupType.AlertPopup, tab.OnRepairAllClick);
            Assert.Equal("100", alert.Resources.Silver.Value.Value);
            // The first button confirms the repair. The request body carries the worn rifle's id
            // 11.
            var repair = FormSteps.Sent("HeroManager.RepairItems", () => alert.Buttons[0].OnClick());
            Assert.Contains("[11]", repair.Body);
        }

        [Fact]
        public void TheEquipmentFormListsTheSlotsKindFromTheInventoryAndEquipsTheChosenItem()
        {
            var change = OpenForm<HeroChangeEquipmentContext>(FormType.HeroChangeEquipmentForm, new HeroChangeEquipmentContext.State { Slot = HeroSlot.Weapon });

            Assert.Equal((int)HeroItemKindId.Weapon, change.KindId.Value);
            // Id 11 is the rifle that SetHero put in the weapon slot.
            Assert.Equal(11, change.CurrentItemInfo.SelectedItem.Id);
            // The shotgun (sorted last in) before the spare rifle, then ghosts (-2) up to six slots.
            Assert.Equal(new long[] { 12, 14, -2, -2, -2, -2 }, change.InventoryItems.Select(i => i.Id).ToArray());

            // Index 1 is the spare rifle, id 14, in the list checked above.
            SignedInSession.Run(() => change.InventoryItems[1].OnSlotClick());
            Assert.Equal(14, change.SelectedItemInfo.SelectedItem.Id);
            // Equipping sends the chosen item's id.
            Assert.Contains("14", FormSteps.Sent("HeroManager.ChangeEquipmentItem", change.OnEquipClick).Body);
        }

        [Fact]
        public void TheClothesFormShowsTheWeaponsPaddedToTheInventoryLimit()
        {
            var clothes = OpenForm<ClothesFormContext>(FormType.ClothesForm, new ClothesFormContext.State());

            // Empty slots (-1) fill the weapons' inventory limit.
            Assert.Equal(new long[] { 12, 14, -1, -1 }, clothes.WeaponItems.Select(i => i.Id).ToArray());
            Assert.Equal("Shotgun", clothes.WeaponItems[0].Name.Value);
            // The shotgun requires hero level 3, above the hero's level 1.
            Assert.True(clothes.WeaponItems[0].HeroLevelIsTooLow.Value);

            SignedInSession.Run(() => clothes.TabIndex.Set((int)ClothesFormContext.EquipmentTabs.Clothes));
            // The helmet, id 13, is the only clothing item. The list has 6 entries, the
            // ItemsInventoryLimit.
            Assert.Equal(13, clothes.ClothItems[0].Id);
            Assert.Equal(6, clothes.ClothItems.Count);
        }

        [Fact]
        public void TheMaterialsFormShowsEachOwnedGradeAsASlotBestGradeFirst()
        {
            var materials = OpenForm<MaterialsFormContext>(FormType.MaterialsForm, new MaterialsFormContext.State());

            // Ten slots, the MaterialsInventoryLimit, of which only the owned grades are filled.
            Assert.Equal(10, materials.Materials.Count);
            var filled = materials.Materials.Where(m => m.SlotWithMaterial.Value).ToList();
            // Scrap owns grades 0 and 2 and Wire grade 1, each one slot whatever its count. Best
            // grade first gives Scrap 2, Wire 1, Scrap 0.
            Assert.Equal(new[] { 2, 1, 0 }, filled.Select(m => m.Grade.Value).ToArray());
            Assert.Equal(new[] { Scrap, Wire, Scrap }, filled.Select(m => m.TypeId).ToArray());
        }

        [Fact]
        public void TheRecipesFormListsTheKindsRecipesByRequiredLevel()
        {
            var recipes = OpenForm<RecipesFormContext>(FormType.RecipesForm, new RecipesFormContext.State { KindId = HeroItemKindId.Weapon });

            Assert.Equal("Weapons", recipes.TitleText.Value);
            // The rifle needs level 1 and the shotgun level 3, so ascending order puts the rifle
            // first, although its recipe 702 comes second in the static list.
            Assert.Equal(new[] { "Rifle", "Shotgun" }, recipes.RecipesItems.Select(r => r.RecipeName.Value).ToArray());
            // The recipe's craft price of 100 silver, as text.
            Assert.Equal("100", recipes.RecipesItems[0].RecipeCraftingPrice.Value);

            SignedInSession.Run(() => recipes.ShowByDescending.Set(true));
            // Two frames let the new order reach the rows.
            SignedInSession.StepFrames(2);
            Assert.Equal("Shotgun", recipes.RecipesItems[0].RecipeName.Value);
        }

        [Fact]
        public void TheRecipeCraftingFormPicksTheLowestOwnedGradesAndBeginsTheCraft()
        {
            // Recipe 702 makes the rifle.
            var recipe = SignedInSession.Run(() => StaticData.Current.HeroData.GetRecipe(702));
            var crafting = OpenForm<RecipeCraftingFormContext>(FormType.RecipeCraftingForm, new RecipeCraftingFormContext.State { RecipeForCrafting = recipe });

            Assert.Equal("Rifle", crafting.RecipeName.Value);
            // The owned 3 scraps and 3 wires cover the recipe's two of each.
            Assert.True(crafting.CanCraft.Value);
            // One probability row for each grade.
            Assert.Equal(StaticHeroData.GradesCount, crafting.ProbabilityItems.Count);

            Assert.Contains("702", FormSteps.Sent("HeroManager.BeginItemCraft", crafting.OnCraftClick).Body);
        }

        [Fact]
        public void TheCustomizationFormListsTheSkinsAndAppliesTheFirstChoiceAtOnce()
        {
            var customization = OpenForm<HeroCustomizationContext>(FormType.HeroCustomizationForm);

            Assert.Equal(new[] { 1, 2 }, customization.HeroSkins.Select(s => s.SkinId).ToArray());
            // HeroSkinData is empty, so the form starts on the first skin.
            Assert.Equal("skin1", customization.SelectedSkinUrl.Value);

            // Changing the skin uses up the user's skin change item.
            EditUser(user => user.RawGameData.ItemsData.Items = new List<ItemObject> { new ItemObject { Id = 5200 } });
            SignedInSession.Run(() => customization.OnSelectOther(2));
            Assert.Equal("skin2", customization.SelectedSkinUrl.Value);
            Assert.True(customization.CanBeChanged.Value);
            // The body's last field is the chosen skin id 2.
            Assert.EndsWith("\"o\":2}", FormSteps.Sent("HeroManager.ChangeSkin", customization.OnChooseClick).Body);
        }

        [Fact]
        public void TheSkillsFormShowsThePointsAndRefusesAResetWhenNoneWereSpent()
        {
            // The shipped skill tree: its one squad skill.
            EditStatic(data => data.HeroData.HeroSkillTreeData = _savedStatic.HeroSkillTreeData);
            var skills = OpenForm<HeroSkillsContext>(FormType.HeroSkillsForm);

            Assert.Equal(3, skills.SkillPointsAvailable.Value);
            // Switching tabs also records the tab in the form's state. The tree is read one frame
            // later.
            SignedInSession.Run(() => skills.TabIndex.Set((int)HeroSkillsContext.Tab.HeroSquad));
            Assert.Equal(HeroSkillsContext.Tab.HeroSquad, skills.CurrentState.TabToOpen);
            SignedInSession.StepFrames(1);
            var skill = skills.SkillTreeHeroSquad.SkillTreeRows.Single().Collection[0];
            Assert.Equal(new object[] { 7101, "Drill", 0, 2 }, new object[] { skill.SkillTypeId.Value, skill.Name.Value, skill.Level.Value, skill.MaxLevel.Value });

            var notices = SignedInSession.Run(() =>
            {
                // Drained first, so the count afterwards holds only what the reset click produced.
                AppModel.Notifications.TakeNotifications();
                skills.OnRestoreSkillsClick();
                return AppModel.Notifications.TakeNotifications().Count;
            });
            // The notice instead of the reset popup.
            Assert.Equal(1, notices);
            SignedInSession.StepFrames(2);
            // No popup is open two frames later, so the reset popup was never shown.
            Assert.Null(SignedInSession.Run(() => AppViewModel.Popups.OpenedPopupType));
        }

        [Fact]
        public void TheDestroyedHeroesFormListsTheBattlesHeroesWithTheirOwnersNotes()
        {
            // The canned notes answer must be queued before the form asks for the owner's note.
            SignedInSession.SetNextAnswer("GetUserNotes", "{\"z\":[{\"i\":70391,\"n\":\"Raider\",\"m\":{\"x\":12,\"y\":34}}]}");
            // The form's context is internal to the game: it is opened and read by reflection.
            var contextType = typeof(HeroContext).Assembly.GetType("Assets.ViewModel.Base.Forms.Hero.BattleResultDestroyedHeroesFormContext");
            // State is the context's nested type, created with its parameterless constructor.
            var state = Activator.CreateInstance(contextType.GetNestedType("State"));
            state.GetType().GetField("HeroBattleInfos").SetValue(state, new List<BattleResult.HeroBattleInfo>
            {
                new BattleResult.HeroBattleInfo { UserId = 70391, HeroLevel = 4, HeroSkinTypeId = 2, IsDeath = true, TroopsInitialCount = 50, TroopsLossesCount = 30 }
            });
            // OpenForm is a non-public instance method of FormJobs. Closing it over the runtime
            // type lets the same helper open the internal context.
            var open = typeof(FormJobs).GetMethod("OpenForm", BindingFlags.Instance | BindingFlags.NonPublic).MakeGenericMethod(contextType);
            var destroyed = open.Invoke(this, new object[] { FormType.BattleResultDestroyedHeroesForm, state });

            Assert.Equal(0, Field<IntProperty>(destroyed, "FormTitleIconId").Value);
            Assert.Equal(1, Field<IntProperty>(destroyed, "TotalHeroesDestroyedValue").Value);
            var heroes = Field<Collection>(destroyed, "DestroyedHeroes");
            // The row appears only after the notes answer arrives.
            SignedInSession.StepUntil(() => heroes.Count == 1, "the owners' notes");
            Assert.Contains("70391", SignedInSession.LastCall("GetUserNotes").Body);
            var hero = ((IEnumerable<object>)heroes).Single();
            // A dead hero shows its squad's losses.
            Assert.Equal(30, Field<LongProperty>(hero, "SquadCount").Value);
            Assert.Equal(4, Field<IntProperty>(hero, "HeroLevel").Value);
            // Skin type 2 is the Scout skin, whose small url is skin2_small.
            Assert.Equal("skin2_small", Field<StringProperty>(hero, "HeroUrl").Value);
        }

        [Fact]
        public void TheForgeListsTheRecipeKindsWithTheRecipesTheMaterialsAllow()
        {
            // The hero's workshop is in the new user's sector.
            var forge = OpenForm<ForgeFormContext>(FormType.ForgeForm, new ForgeFormContext.State { TabToOpen = ForgeFormContext.Tab.Recipes });

            Assert.Equal("Workshop", forge.TitleText.Value);
            Assert.False(forge.CraftingExists.Value);
            // Refreshed runs the queued refreshes before the tab is read. Weapons is the only kind
            // with recipes, so it is the single entry.
            var weapons = Refreshed(forge.RecipesTab).RecipesList.Single();
            Assert.Equal("Weapons", weapons.KindName.Value);
            // Both weapon recipes, the shotgun's and the rifle's.
            Assert.Equal("2", weapons.AllKindRecipesCount.Value);
            // The three scraps and three wires make either recipe.
            Assert.Equal("2", weapons.RecipesReadyToCreateCount.Value);
        }

        [Fact]
        public void TheDisassembleResultPopupNamesTheReceivedMaterial()
        {
            // The name comes from the Wire material type, and grade 3 is shown as passed.
            var result = OpenPopup<HeroItemDisassembleResultPopupContext>(AppViewModel.Popups, PopupType.HeroItemDisassembleResultPopup, new HeroItemDisassembleResultPopupContext.State { MaterialId = Wire, MaterialGrade = 3 });

            Assert.Equal("Wire", result.ReceivedMaterialName.Value);
            Assert.Equal(3, result.ReceivedMaterialGradeId.Value);
            Assert.Equal(Wire, result.ReceivedMaterialSlot.TypeId);
        }

        /// <summary>
        /// Reads a public field by name. It fails when the field is missing or its value is not a
        /// T.
        /// </summary>
        private static T Field<T>(object context, string name)
        {
            return (T)context.GetType().GetField(name).GetValue(context);
        }

        /// <summary>
        /// The context once the refreshes queued for it ran (a frame skips them while the user
        /// thread holds the user).
        /// </summary>
        private static TContext Refreshed<TContext>(TContext context)
        {
            // Runs the refresh queue inside the session, on the thread that owns the view models.
            SignedInSession.Run(() => AppViewModel.RefreshQueue.Refresh());
            return context;
        }

        /// <summary>
        /// Rewrites the hero in place. The weapon is put at (int)HeroSlot.Weapon in a slot list
        /// built from the kinds array in order, so that array's order has to match HeroSlot's
        /// numbering.
        /// </summary>
        private static void SetHero(UserHeroData hero)
        {
            hero.Level = 1;
            hero.Experience = 120;
            hero.Energy = 10;
            hero.State = HeroState.InSector;
            hero.CraftFactory = new HeroCraftFactory();
            hero.Skins = new HeroSkinData();
            hero.Skills.UpgradedSkills = new List<Assets.Model.Base.Gameplay.Common.SceneObjects.SceneObject>();
            hero.Skills.SkillPoints = 3;
            // Each array counts materials by grade, with the index as the grade: 2 scraps of grade
            // 0, 1 scrap of grade 2 and 3 wires of grade 1.
            hero.CraftMaterials = new HeroMaterials
            {
                MaterialGradesByType = new Dictionary<int, int[]>
                {
                    { Scrap, new[] { 2, 0, 1, 0, 0, 0 } },
                    { Wire, new[] { 0, 3, 0, 0, 0, 0 } }
                }
            };
            hero.Inventory = new HeroInventory
            {
                HeroItems = new List<HeroItemObject>
                {
                    new HeroItemObject { Id = 12, TypeId = Shotgun, SortingId = 4, Durability = 100 },
                    new HeroItemObject { Id = 13, TypeId = Helmet, SortingId = 3, Durability = 100 },
                    new HeroItemObject { Id = 14, TypeId = Rifle, SortingId = 2, Durability = 100 }
                },
                WeaponsInventoryLimit = 4,
                ItemsInventoryLimit = 6
            };
            var kinds = new[] { HeroItemKindId.Helmet, HeroItemKindId.Bag, HeroItemKindId.Armor, HeroItemKindId.Gloves, HeroItemKindId.Ammunition, HeroItemKindId.Ammunition, HeroItemKindId.Weapon };
            // All slots are active. Each supports the kind at its position in the kinds array.
            hero.Equipment = new HeroEquipment { EquipmentSlots = kinds.Select(k => new HeroEquipmentSlot { SupportedItemKind = k, IsActive = true }).ToList() };
            // The equipped rifle at durability 50, which the repair test prices at half of 200
            // silver.
            hero.Equipment.EquipmentSlots[(int)HeroSlot.Weapon].Item = new HeroItemObject { Id = 11, TypeId = Rifle, SortingId = 1, Durability = 50 };
        }

        /// <summary>
        /// Level totals are cumulative. Level 1 starts where level 0 ends, at 50, and ends at 200,
        /// so it spans 150 points.
        /// </summary>
        private static StaticHeroData StaticHero()
        {
            return new StaticHeroData
            {
                WeaponsInventoryLimit = 4,
                ItemsInventoryLimit = 6,
                MaterialsInventoryLimit = 10,
                HeroLevelInfoByLevel = new Dictionary<int, HeroLevelInfo>
                {
                    { 0, new HeroLevelInfo { Level = 0, ExperiencePointsTotal = 50 } },
                    { 1, new HeroLevelInfo { Level = 1, ExperiencePointsTotal = 200, SquadSize = 5 } },
                    { 2, new HeroLevelInfo { Level = 2, ExperiencePointsTotal = 400, SquadSize = 6 } }
                },
                HeroSkins = new List<HeroSkinType>
                {
                    new HeroSkinType { Id = 1, Name = Text("Ranger"), Url = "skin1", UrlSmall = "skin1_small" },
                    new HeroSkinType { Id = 2, Name = Text("Scout"), Url = "skin2", UrlSmall = "skin2_small" }
                },
                HeroItems = new List<HeroItemType>
                {
                    Item(Rifle, HeroItemKindId.Weapon, "Rifle", 1),
                    Item(Shotgun, HeroItemKindId.Weapon, "Shotgun", 3),
                    Item(Helmet, HeroItemKindId.Helmet, "Helmet", 2)
                },
                // Every slot's kind, for its empty slot's template.
                HeroItemKindGraphicsById = new[] { HeroItemKindId.Helmet, HeroItemKindId.Bag, HeroItemKindId.Armor, HeroItemKindId.Gloves, HeroItemKindId.Ammunition, HeroItemKindId.Weapon }
                    .ToDictionary(k => k, k => new StaticHeroData.HeroItemKindGraphicsInfo { Name = Text(k == HeroItemKindId.Weapon ? "Weapons" : k.ToString()), Url = k.ToString().ToLowerInvariant() }),
                RecipesByItemKindId = new Dictionary<HeroItemKindId, List<Recipe>>
                {
                    { HeroItemKindId.Weapon, new List<Recipe> { Recipe(701, Shotgun), Recipe(702, Rifle) } }
                },
                CraftMaterials = new List<CraftMaterialType> { Material(Scrap, "Scrap"), Material(Wire, "Wire") }
            };
        }

        private static LocalizedText Text(string value)
        {
            return new LocalizedText { Value = value };
        }

        /// <summary>
        /// Every grade of an item shares its image and a repair price of 200 silver, and has no
        /// effects.
        /// </summary>
        private static HeroItemType Item(int id, HeroItemKindId kind, string name, int level)
        {
            return new HeroItemType
            {
                Id = id,
                KindId = kind,
                Name = Text(name),
                RequiredHeroLevel = level,
                GradeInfos = Enumerable.Range(0, StaticHeroData.GradesCount).Select(g => new HeroItemGradeInfo { ImageUrl = name.ToLowerInvariant(), RepairPrice = Resources.FromSilver(200), Effects = new List<Assets.Model.Base.Gameplay.EntityEffects.Data.EntityStatEffect>() }).ToArray()
            };
        }

        /// <summary>
        /// Every recipe makes a weapon from two scraps and two wires, for 100 silver and one hour.
        /// </summary>
        private static Recipe Recipe(int id, int itemId)
        {
            return new Recipe { TypeId = id, AffectedItemKind = HeroItemKindId.Weapon, ApplicableToItemId = itemId, RequiredMaterials = new List<int> { Scrap, Scrap, Wire, Wire }, CraftTime = TimeSpan.FromHours(1), CraftPrice = Resources.FromSilver(100) };
        }

        /// <summary>
        /// Every grade of a material sells for 5 silver.
        /// </summary>
        private static CraftMaterialType Material(int id, string name)
        {
            return new CraftMaterialType { TypeId = id, Name = Text(name), Url = name.ToLowerInvariant(), GradeInfos = Enumerable.Range(0, StaticHeroData.GradesCount).Select(g => new MaterialGradeInfo { SellPrice = Resources.FromSilver(5) }).ToArray() };
        }
    }
}
