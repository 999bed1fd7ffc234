/*
 * View models for material slots on hero crafting screens. MaterialItemData carries a material's
 * type, grade and count. MaterialContext turns it into display flags, icon, grade and count,
 * passes clicks to an optional callback and tracks selection for ISelectable. The two subclasses
 * add a name label from static data or a localized grade label, set after the base constructor has
 * filled the slot.
 */
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Common.Misc;
using Assets.Model.Base.Gameplay.Static;
using System;
using Assets.Model.Base.Common.Localization;

namespace Assets.ViewModel.Base.Forms.Hero
{
	/// <summary>
	/// A TypeId of 0 marks an empty slot; a nonzero type with Count 0 is a known but absent
	/// material.
	/// </summary>
	public class MaterialItemData
	{
		public int Grade;
		public int TypeId;
		public int Count;
	}

	public class MaterialContext : SimpleContext, ISelectable
	{
		private Action<MaterialItemData, MaterialContext> _onMaterialClick;
		private MaterialItemData _materialItemData;
		public readonly BoolProperty MaterialIsTransparent = new BoolProperty();
		public readonly BoolProperty SlotWithMaterial = new BoolProperty();
		public readonly BoolProperty NeedToShowGrade = new BoolProperty();
		public readonly IntProperty Grade = new IntProperty();
		public readonly BoolProperty NeedToShowCount = new BoolProperty();
		public readonly StringProperty MaterialCount = new StringProperty();
		public readonly StringProperty MaterialIcon = new StringProperty();

		public readonly BoolProperty SelectionIsActive = new BoolProperty(false);

		/// <summary>
		/// Leaves the slot without data; SetData must be called before TypeId is read.
		/// </summary>
		public MaterialContext()
		{
		}

		public MaterialContext(MaterialItemData materialItemData, bool needToShowCount = true, Action<MaterialItemData, MaterialContext> onClickAction = null, bool needToShowGradeInAbsentItem = false, bool needShowGrade = true)
		{
			SetData(materialItemData, needToShowCount, onClickAction, needToShowGradeInAbsentItem, needShowGrade);
		}

		public int TypeId
		{
			get { return _materialItemData.TypeId; }
		}

		public void SetData(MaterialItemData materialItemData, bool needToShowCount = true, Action<MaterialItemData, MaterialContext> onClickAction = null, bool needToShowGradeInAbsentItem = false, bool needShowGrade = true)
		{
			_materialItemData = materialItemData;
			// Only a filled slot can be transparent, so an empty slot never shows as an absent
			// material.
			SlotWithMaterial.Set(_materialItemData.TypeId != 0);
			MaterialIsTransparent.Set(_materialItemData.Count == 0 && SlotWithMaterial.Value);
			// Grade shows for present materials, and for absent ones only when
			// needToShowGradeInAbsentItem is set; needShowGrade false always hides it. Example:
			// type 5 with count 0 and the flag unset hides the grade.
			NeedToShowGrade.Set(needShowGrade &&
			                    (!MaterialIsTransparent.Value || needToShowGradeInAbsentItem));

			var currentCraftMaterial = StaticData.Current.HeroData.GetCraftMaterialType(_materialItemData.TypeId);
			// If static data has no such material, icon, grade, count and click callback keep
			// their earlier values, including any callback from an earlier SetData.
			if (currentCraftMaterial == null)
			{
				return;
			}

			MaterialIcon.Set(currentCraftMaterial.Url);
			Grade.Set(_materialItemData.Grade);
			NeedToShowCount.Set(needToShowCount);
			MaterialCount.Set(_materialItemData.Count);
			_onMaterialClick = onClickAction;
		}

		public void OnMaterialClick()
		{
			if (_onMaterialClick != null)
			{
				_onMaterialClick(_materialItemData, this);
			}
		}

		public void Select()
		{
			SelectionIsActive.Set(true);
		}

		public void Deselect()
		{
			SelectionIsActive.Set(false);
		}
	}

	public class MaterialContextWithNameLabel : MaterialContext
	{
		public readonly StringProperty MaterialName = new StringProperty();

		/// <summary>
		/// needShowGrade is not passed on, so it keeps its default and grade visibility follows
		/// only the other flags.
		/// </summary>
		public MaterialContextWithNameLabel(MaterialItemData materialItemData, bool needToShowCount = true, Action<MaterialItemData, MaterialContext> onClickAction = null, bool needToShowGradeInAbsentItem = false) : base(materialItemData, needToShowCount, onClickAction, needToShowGradeInAbsentItem)
		{
			var currentCraftMaterialType = StaticData.Current.HeroData.GetCraftMaterialType(materialItemData.TypeId);
			// A type missing from static data shows fixed placeholder text.
			MaterialName.Set(currentCraftMaterialType != null 
				? currentCraftMaterialType.Name 
				: "Material not found");
		}
	}

	public class MaterialContextWithGradeLabel : MaterialContext
	{
		public readonly StringProperty GradeName = new StringProperty();

		public MaterialContextWithGradeLabel(MaterialItemData materialItemData, bool needToShowCount = true, Action<MaterialItemData, MaterialContext> onClickAction = null, bool needToShowGradeInAbsentItem = false) : base(materialItemData, needToShowCount, onClickAction, needToShowGradeInAbsentItem)
		{
			// The grade number is appended to the key, so grade 3 looks up
			// "forms-hero_gradeName_3".
			GradeName.Set(Localizer.Instance.Localize(String.Format("forms-hero_gradeName_{0}", materialItemData.Grade)));
		}
	}
}
