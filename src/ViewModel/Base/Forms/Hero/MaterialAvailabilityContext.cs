/*
 * Tells whether the hero still has at least one unit of a given craft material after a planned
 * use. Set stores the material id and the used count and copies the name and sprite from static
 * data. Refresh, triggered by material changes, totals the hero's amounts over all grades of that
 * material.
 */
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using System.Collections.Generic;

namespace Assets.ViewModel.Base.Forms.Hero
{
	public class MaterialAvailabilityContext : RefreshableContext
	{
		private int _materialId;
		/// <summary>
		/// Null means nothing is counted as used.
		/// </summary>
		private int? _materialUsedCount;

		public readonly StringProperty MaterialSpriteUrl = new StringProperty();
		public readonly StringProperty MaterialName = new StringProperty();
		public readonly BoolProperty MaterialIsAvailable = new BoolProperty();

		protected override void Subscribe(UserReadContext user)
		{
			Subscriber.Enable(user.Hero.MaterialsChanged);
		}

		protected override void Refresh(UserReadContext user)
		{
			var heroMaterialAmounts = user.Hero.HeroData.CraftMaterials.MaterialGradesByType;
			// A material the hero has no entry for counts as unavailable.
			if (!heroMaterialAmounts.ContainsKey(_materialId))
			{
				MaterialIsAvailable.Set(false);
				return;
			}
			var materialCount = 0;
			foreach (var materialGrade in heroMaterialAmounts[_materialId])
			{
				materialCount += materialGrade;
			}
			// Example: grades holding 2, 0 and 1 sum to 3; with 3 used the remainder is 0, so the
			// material is unavailable.
			var materialAvailable = materialCount - _materialUsedCount.GetValueOrDefault(0);
			MaterialIsAvailable.Set(materialAvailable > 0);
		}

		public void Set(UserReadContext user, int materialId, int? materialUsedCount)
		{
			_materialId = materialId;
			_materialUsedCount = materialUsedCount;

			var craftMaterialsData = StaticData.Current.HeroData.CraftMaterialById;
			// For an id missing from static data the name and sprite keep their earlier values.
			if (!craftMaterialsData.ContainsKey(_materialId))
			{
				return;
			}
			var craftMaterialType = craftMaterialsData[_materialId];
			MaterialSpriteUrl.Set(craftMaterialType.Url);
			MaterialName.Set(craftMaterialType.Name);
		}
	}
}
