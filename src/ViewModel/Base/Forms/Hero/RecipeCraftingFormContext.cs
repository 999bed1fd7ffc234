/*
 * Fills the crafting form for the recipe kept in the state and redraws it whenever the hero's
 * materials change. Up to four material slots are filled in recipe order, and each slot is told
 * how many earlier slots asked for the same material. SelectGrades picks a grade for each required
 * material and stores the chosen grades per material in _selectedGrades, which OnCraftClick sends
 * along with the recipe's type id. Crafting is allowed only when every material got a grade and no
 * craft is already running. Grade chances are computed only in that case and only for exactly four
 * materials; otherwise every grade shows zero.
 */
using System.Collections.Generic;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Hero.Commands;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.Hero
{
    /// <summary>
    /// Crafting one recipe: the item it makes, its price and time, its four materials and the
    /// chance of each item grade. For each material slot the lowest grade the hero holds is used,
    /// counting the units taken by earlier slots of the same material.
    /// </summary>
    public class RecipeCraftingFormContext : FormContext<RecipeCraftingFormContext.State>
    {
        public readonly StringProperty RecipeName = new StringProperty();
        public readonly StringProperty ItemUrl = new StringProperty();
        public readonly StringProperty HeroLevel = new StringProperty();
        public readonly StringProperty CraftTime = new StringProperty();
        public readonly StringProperty CraftPrice = new StringProperty();
        public readonly MaterialAvailabilityContext Material1 = new MaterialAvailabilityContext();
        public readonly MaterialAvailabilityContext Material2 = new MaterialAvailabilityContext();
        public readonly MaterialAvailabilityContext Material3 = new MaterialAvailabilityContext();
        public readonly MaterialAvailabilityContext Material4 = new MaterialAvailabilityContext();
        public readonly Collection<CraftProbabilityItemContext> ProbabilityItems = new Collection<CraftProbabilityItemContext>();
        public readonly BoolProperty CanCraft = new BoolProperty();
        public readonly BoolProperty IsCrafting = new BoolProperty();

        /// <summary>
        /// Grades chosen per material id by the last Refresh and read by OnCraftClick, so a craft
        /// uses the selection made when the form was last drawn.
        /// </summary>
        private Dictionary<int, List<int>> _selectedGrades;

        public class State
        {
            public Recipe RecipeForCrafting;
        }

        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(user.Hero.MaterialsChanged);
        }

        protected override void Refresh(UserReadContext user)
        {
            CheckEmptyState();
            var recipe = CurrentState.RecipeForCrafting;
            if (recipe == null)
                return;

            var item = StaticData.Current.HeroData.GetHeroItem(recipe.ApplicableToItemId);
            if (item != null)
            {
                RecipeName.Set(item.Name);
                // The picture shown is the one of the first grade.
                ItemUrl.Set(item.GradeInfos[0].ImageUrl);
                HeroLevel.Set(Localizer.Instance.Localize("forms-hero_heroItemMinHeroLevel", item.RequiredHeroLevel));
            }
            CraftTime.Set(DateFormatHelper.GetDateTimeString(recipe.CraftTime, DateFormatModes.Full));
            // Only the silver part of the price is shown.
            CraftPrice.Set(recipe.CraftPrice.Silver);

            var slots = new[] { Material1, Material2, Material3, Material4 };
            var used = new List<int>();
            // Slots past the fourth, and slots the recipe does not use, are not filled. For
            // example, a recipe with materials 7, 7, 9 passes 0, 1 and 0 as the earlier-use
            // counts.
            for (var i = 0; i < slots.Length && i < recipe.RequiredMaterials.Count; i++)
            {
                var materialId = recipe.RequiredMaterials[i];
                slots[i].Set(user, materialId, used.FindAll(id => id == materialId).Count);
                used.Add(materialId);
            }

            var grades = SelectGrades(user, recipe, out _selectedGrades);
            // A list shorter than the recipe means SelectGrades stopped at a material the hero
            // lacks.
            var complete = grades.Count == recipe.RequiredMaterials.Count;
            CanCraft.Set(complete && !user.Hero.CraftExists);

            // CalcCraftProbabilities is called only with exactly four grades; in every other case
            // probabilities stay null.
            var probabilities = complete && grades.Count == 4
                ? CraftProbabilitiesHelper.CalcCraftProbabilities(grades)
                : null;
            var items = new List<CraftProbabilityItemContext>();
            // One row per grade, from 0 up to GradesCount; without probabilities every row shows
            // 0.
            for (var grade = 0; grade < StaticHeroData.GradesCount; grade++)
                items.Add(new CraftProbabilityItemContext(grade, probabilities != null ? probabilities[grade] : 0));
            ProbabilityItems.Set(items);
        }

        public void OnCraftClick()
        {
            if (!CanCraft.Value || IsCrafting.Value || !AppModel.IsActive)
                return;

            new BeginItemCraftCmd(CurrentState.RecipeForCrafting.TypeId, _selectedGrades)
                .IfStarting(cmd => IsCrafting.Set(true))
                .IfOk(cmd => AppViewModel.Forms.Open(FormType.ForgeForm, new ForgeFormContext.State { TabToOpen = ForgeFormContext.Tab.CraftingOrder }))
                .IfFinished(cmd => IsCrafting.Set(false))
                .Execute();
        }

        /// <summary>
        /// The grade used for each required material in recipe order; the list is shorter than the
        /// recipe when the hero lacks a material.
        /// </summary>
        private static List<int> SelectGrades(UserReadContext user, Recipe recipe, out Dictionary<int, List<int>> byMaterial)
        {
            byMaterial = new Dictionary<int, List<int>>();
            var grades = new List<int>();
            var owned = user.Hero.HeroData.CraftMaterials.MaterialGradesByType;
            foreach (var materialId in recipe.RequiredMaterials)
            {
                int[] counts;
                // Stops at the first material the hero holds none of, so later materials get no
                // grade even if the hero owns them.
                if (!owned.TryGetValue(materialId, out counts))
                    break;

                List<int> taken;
                if (!byMaterial.TryGetValue(materialId, out taken))
                    byMaterial.Add(materialId, taken = new List<int>());

                // Takes the lowest grade with units left after those already taken for this
                // material. For example, counts [1, 2] with the material needed twice give grade
                // 0, then grade 1, because grade 0's single unit is already taken.
                var grade = -1;
                for (var g = 0; g < counts.Length; g++)
                {
                    var left = counts[g] - taken.FindAll(t => t == g).Count;
                    if (left > 0)
                    {
                        grade = g;
                        break;
                    }
                }
                // When no grade has units left, the whole selection stops here as well.
                if (grade < 0)
                    break;

                taken.Add(grade);
                grades.Add(grade);
            }
            return grades;
        }
    }
}
