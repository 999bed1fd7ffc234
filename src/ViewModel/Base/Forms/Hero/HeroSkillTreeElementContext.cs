/*
 * Represents one cell of a hero skill tree. Static fields (id, name, icon, tier) are copied when
 * Set assigns a tree element, while arrows, level, max level and stage come from the user's hero
 * skills. Set stores the element, fills the static fields and marks the context dirty. Refresh
 * then resolves the four arrow directions and, for a real skill, calls SetLevelParams, which the
 * parent tree also calls directly. A cell with no element keeps TypeId 0, subscribes to nothing
 * and leaves its properties untouched.
 */
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Popups;

namespace Assets.ViewModel.Base.Forms.Hero
{
	public class HeroSkillTreeElementContext : RefreshableContext
	{
		/// <summary>
		/// Published as an int through Stage. SetLevelParams checks Locked first, so a skill with
		/// missing requirements shows Locked whatever its level.
		/// </summary>
		public enum SkillStage
		{
			Locked,
			Unused,
			UsedBelowMax,
			Max
		}

		public readonly BoolProperty HasSkillData = new BoolProperty();
		public readonly IntProperty SkillTypeId = new IntProperty();
		public readonly StringProperty Name = new StringProperty();
		public readonly IntProperty Level = new IntProperty();
		public readonly IntProperty MaxLevel = new IntProperty();
		public readonly StringProperty IconUrl = new StringProperty();
		public readonly StringProperty Tier = new StringProperty();
		public readonly IntProperty Stage = new IntProperty();

		/// <summary>
		/// Each of these says whether the element has an arrow in that direction; the matching
		/// IsXActive flag says whether the hero already owns that arrow's parent skill.
		/// </summary>
		public readonly BoolProperty Left = new BoolProperty();
		public readonly BoolProperty Right = new BoolProperty();
		public readonly BoolProperty Top = new BoolProperty();
		public readonly BoolProperty Bottom = new BoolProperty();

		public readonly BoolProperty IsLeftActive = new BoolProperty();
		public readonly BoolProperty IsRightActive = new BoolProperty();
		public readonly BoolProperty IsTopActive = new BoolProperty();
		public readonly BoolProperty IsBottomActive = new BoolProperty();

		private TreeElement _dataElement;

		/// <summary>
		/// Reads 0 when no tree element has been assigned, which the tree and this class treat as
		/// an empty cell.
		/// </summary>
		public int TypeId
		{
			get { return _dataElement != null ? _dataElement.TypeId : 0; }
		}

		protected override void Subscribe(UserReadContext user)
		{
			if (TypeId != 0)
			{
				Subscriber.Enable<Model.Base.Gameplay.Common.SceneObjects.SceneObject>(user.Hero.Skills.OnChanged);
			}
		}

		public HeroSkillTreeElementContext Set(TreeElement dataElement)
		{
			_dataElement = dataElement;
			SetTypeParams();
			MarkAsDirty();
			return this;
		}

		protected override void Refresh(UserReadContext user)
		{
			if (_dataElement == null)
			{
				return;
			}

			// Find returns the first arrow with that direction, or null when there is none. An
			// Active flag is only written when its arrow exists, so otherwise it keeps its earlier
			// value.
			var arrowData = _dataElement.Arrows.Find(a => a.Direction == ArrowDirection.Left);
			Left.Set(null != arrowData);
			if (Left)
				IsLeftActive.Set(user.Hero.Skills.GetSkill(arrowData.ParentTypeId) != null);

			arrowData = _dataElement.Arrows.Find(a => a.Direction == ArrowDirection.Right);
			Right.Set(null != arrowData);
			if (Right)
				IsRightActive.Set(user.Hero.Skills.GetSkill(arrowData.ParentTypeId) != null);

			arrowData = _dataElement.Arrows.Find(a => a.Direction == ArrowDirection.Top);
			Top.Set(null != arrowData);
			if (Top)
				IsTopActive.Set(user.Hero.Skills.GetSkill(arrowData.ParentTypeId) != null);

			arrowData = _dataElement.Arrows.Find(a => a.Direction == ArrowDirection.Bottom);
			Bottom.Set(null != arrowData);
			if (Bottom)
				IsBottomActive.Set(user.Hero.Skills.GetSkill(arrowData.ParentTypeId) != null);

			HasSkillData.Set(_dataElement.TypeId > 0);
			// Get live data object
			if (HasSkillData)
			{
				// When the hero does not own the skill, the purchase object for the skill type is
				// used instead, so skills that are not learned yet still get level data.
				var heroSkill = user.Hero.Skills[TypeId] ?? user.Buying.GetBuyingObject(StaticData.GetObjectType(TypeId));
				if (heroSkill != null)
				{
					SetLevelParams(user);
				}
			}
		}

		private void SetTypeParams()
		{
			// While the app model is inactive the static fields stay unset, and so does
			// SkillTypeId.
			if (!AppModel.IsActive)
			{
				return;
			}

			// Get static data
			var skillType = StaticData.GetObjectType(TypeId);

			if (skillType != null)
			{
				SkillTypeId.Set(TypeId);
				Name.Set(skillType.Name);
				// The icon is taken from the level-1 graphics entry, whatever the current level
				// is.
				IconUrl.Set(skillType.GraphicsInfo.LevelDictionary[1].FrameName);
				// The tier number is appended to the key, so tier 2 looks up
				// "form-HeroSkills-skillTier2".
				Tier.Set(Localizer.Instance.Localize("form-HeroSkills-skillTier" + skillType.HeroSkillInfo.Tier));
			}
		}

		public void SetLevelParams(UserReadContext user)
		{
			var skill = user.Hero.Skills[TypeId] ?? user.Buying.GetBuyingObject(StaticData.GetObjectType(TypeId));
			if (skill == null)
			{
				return;
			}

			Level.Set(skill.Level);
			MaxLevel.Set(skill.MaxLevel);
			// Example: with no missing objects, Level 3 of MaxLevel 5 gives UsedBelowMax, 5 of 5
			// gives Max, and Level 0 gives Unused.
			Stage.Set(
				skill.Buyable.MissingObjects != null && skill.Buyable.MissingObjects.Count > 0 ? (int)SkillStage.Locked :
				skill.Level == 0 ? (int)SkillStage.Unused :
				skill.Level < skill.MaxLevel ? (int)SkillStage.UsedBelowMax :
				(int)SkillStage.Max
			);
		}

		public void OnOpenCallback()
		{
			// SkillTypeId is only set once static data for the type was found, so cells without it
			// open nothing.
			if (SkillTypeId > 0)
				AppViewModel.Popups.Open(PopupType.HeroUpgradeSkillPopup, new HeroUpgradeSkillPopupContext.State { SkillId = SkillTypeId });
		}
	}
}
