/*
 * Turns one crafting recipe into display values for a row in a recipe list. The constructor looks
 * up the hero item the recipe produces and fills the image, name, weapon flag, level text and
 * silver price. It then fills four material slots in order, passing a shared list so each slot
 * knows how many earlier slots asked for the same material. The stored recipe is handed to the
 * crafting form when the row is clicked.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Quests;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Model.Base.Gameplay;

namespace Assets.ViewModel.Base.Forms.Hero
{
	public class RecipeItemContext : SimpleContext
	{
		/// <summary>
		/// There is one slot per entry of RequiredMaterials; the constructor reads indexes 0 to 3,
		/// so a recipe must list at least four materials.
		/// </summary>
		public readonly MaterialAvailabilityContext Material1 = new MaterialAvailabilityContext();
		public readonly MaterialAvailabilityContext Material2 = new MaterialAvailabilityContext();
		public readonly MaterialAvailabilityContext Material3 = new MaterialAvailabilityContext();
		public readonly MaterialAvailabilityContext Material4 = new MaterialAvailabilityContext();
		public readonly StringProperty ItemUrl = new StringProperty();
		public readonly StringProperty RecipeName = new StringProperty();
		public readonly StringProperty HeroLevel = new StringProperty();
		public readonly StringProperty RecipeCraftingPrice = new StringProperty();
		public readonly BoolProperty ShowWizard = new BoolProperty();
		public readonly BoolProperty IsWeapon = new BoolProperty();
		private readonly Recipe _recipe;

		public RecipeItemContext(UserReadContext user, Recipe recipe)
		{
			_recipe = recipe;
			var kind = StaticData.Current.HeroData.HeroItemById[recipe.ApplicableToItemId];
			IsWeapon.Set(kind.KindId == HeroItemKindId.Weapon);
			ItemUrl.Set(kind.GradeInfos[0].ImageUrl);
			RecipeName.Set(kind.Name);
			var quest = user.Quests.GetByPrototype(QuestPrototypeId.CreateFirstHeroItem);
			// The wizard hint is shown only when the first-hero-item quest exists, names a hero
			// item type, and that type equals this recipe's TypeId; a missing quest or an empty id
			// gives false.
			ShowWizard.Set(quest != null && quest.QuestHeroItemId.HasValue && _recipe.TypeId == quest.QuestHeroItemId.Value);
			HeroLevel.Set(string.Format(Model.Base.Common.Localization.Localizer.Instance.Localize("forms-hero_heroItemMinHeroLevel"), kind.RequiredHeroLevel));
			var alreadyUsedInRecipeIds = new List<int>();
			SetMaterial(Material1, user, recipe.RequiredMaterials[0], alreadyUsedInRecipeIds);
			SetMaterial(Material2, user, recipe.RequiredMaterials[1], alreadyUsedInRecipeIds);
			SetMaterial(Material3, user, recipe.RequiredMaterials[2], alreadyUsedInRecipeIds);
			SetMaterial(Material4, user, recipe.RequiredMaterials[3], alreadyUsedInRecipeIds);
			RecipeCraftingPrice.Set(recipe.CraftPrice.Silver);
		}

		public void OnRecipeClick()
		{
			AppViewModel.Forms.Open(FormType.RecipeCraftingForm, new RecipeCraftingFormContext.State { RecipeForCrafting = _recipe });
		}

		/// <summary>
		/// Passes how many earlier slots already required this same material id, then records the
		/// id. For materials 5, 5, 7, 5 the slots receive 0, 1, 0 and 2, so the slots must be
		/// filled in order with one shared list.
		/// </summary>
		private void SetMaterial(MaterialAvailabilityContext material, UserReadContext user, int requiredMaterialId, ICollection<int> alreadyUsedInRecipeIds)
		{
			material.Set(user, requiredMaterialId, alreadyUsedInRecipeIds.Count(materialId => materialId == requiredMaterialId));
			alreadyUsedInRecipeIds.Add(requiredMaterialId);
		}
	}
}
