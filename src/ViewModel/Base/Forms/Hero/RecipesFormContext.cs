/*
 * Shows the recipes for one hero item kind, taken from the form state, with checkboxes to hide
 * recipes whose materials the hero lacks and to reverse the level order. Toggling either checkbox
 * while the form is enabled only marks the form dirty; Refresh then rebuilds the title, the recipe
 * rows and the hero level. Rows are recreated only when the filtered, sorted sequence of recipe
 * type ids differs from the one last shown.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.Hero
{
	public class RecipesFormContext : FormContext<RecipesFormContext.State>
	{
		public class State
		{
			public HeroItemKindId KindId;
		}

		public readonly Collection<RecipeItemContext> RecipesItems = new Collection<RecipeItemContext>();
		public readonly BoolProperty ShowOnlyAvailableForCraft = new BoolProperty(false);
		public readonly BoolProperty ShowByDescending = new BoolProperty(false);
		public readonly IntProperty HeroLevel = new IntProperty();
		public readonly BoolProperty IsRecipesListEmpty = new BoolProperty(false);
		/// <summary>
		/// Type ids of the rows now shown, in display order; each new result is compared against it
		/// to skip rebuilding unchanged rows.
		/// </summary>
		private readonly List<int> _currentlyDisplayedRecipeTypeIds = new List<int>();

		protected override void Initialize(UserReadContext user)
		{
			CheckEmptyState();
			StaticHeroData.HeroItemKindGraphicsInfo torsoKindGraphics;
			StaticData.Current.HeroData.HeroItemKindGraphicsById.TryGetValue(CurrentState.KindId, out torsoKindGraphics);
			// Without graphics info for the kind, the form logs an error and returns before
			// enabling the back action.
			if (torsoKindGraphics == null)
			{
				Model.Base.Common.Logging.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType).Error("Error creating RecipesFormContext");
				return;
			}
			CanGoBack.Set(true);
		}

		private void AvailabilityCheckboxClicked()
		{
			MarkAsDirty();
		}
		private void OrderCheckboxClicked()
		{
			MarkAsDirty();
		}

		protected override void Subscribe(UserReadContext user)
		{
		}

		protected override void OnEnabled()
		{
			// Handlers are added here and removed in OnDisabled, so paired enable and disable
			// calls keep one subscription per checkbox.
			ShowOnlyAvailableForCraft.OnChange += AvailabilityCheckboxClicked;
			ShowByDescending.OnChange += OrderCheckboxClicked;
		}

		protected override void OnDisabled()
		{
			ShowOnlyAvailableForCraft.OnChange -= AvailabilityCheckboxClicked;
			ShowByDescending.OnChange -= OrderCheckboxClicked;
		}

		protected override void Refresh(UserReadContext user)
		{
			var itemKind = StaticData.Current.HeroData.HeroItemKindGraphicsById[CurrentState.KindId];
			TitleText.Set(itemKind.Name);
			RefreshRecipesList(user);
			HeroLevel.Set(user.Hero.Level);
		}

		private void RefreshRecipesList(UserReadContext user)
		{
			var recipes = StaticData.Current.HeroData.RecipesByItemKindId[CurrentState.KindId];
			if (ShowOnlyAvailableForCraft)
			{
				recipes = recipes.Where(recipe => user.Hero.CheckMaterialsExistenceForRecipe(recipe)).ToList();
			}
			if (ShowByDescending)
			{
				recipes = recipes.OrderByDescending(recipe => StaticData.Current.HeroData.GetHeroItem(recipe.ApplicableToItemId).RequiredHeroLevel).ToList();
			}
			else
			{
				// Both orderings are stable, so recipes with equal required levels keep their
				// static data order.
				recipes = recipes.OrderBy(recipe => StaticData.Current.HeroData.GetHeroItem(recipe.ApplicableToItemId).RequiredHeroLevel).ToList();
			}
			// Equal counts and no position with a different type id mean nothing changed. For
			// shown ids 3, 8 and new ids 8, 3, index 0 differs, so the rows are rebuilt.
			if (recipes.Count == _currentlyDisplayedRecipeTypeIds.Count && !recipes.Where((recipe, i) => recipe.TypeId != _currentlyDisplayedRecipeTypeIds[i]).Any())
			{
				return;
			}
			_currentlyDisplayedRecipeTypeIds.Clear();
			_currentlyDisplayedRecipeTypeIds.AddRange(recipes.Select(rec => rec.TypeId));
			RecipesItems.Set(recipes, recipe => new RecipeItemContext(user, recipe));
			// This is written only alongside a rebuild, so it changes only when the displayed
			// sequence changes.
			IsRecipesListEmpty.Set(recipes.Count == 0);
		}
	}
}
