/*
 * Binds one cell of the technology tree to UI properties. Set stores a tree element and resolves
 * its object type; the Type setter fills id, name and icon, and the cell is then marked dirty.
 * Refresh works out arrow flags from the element's arrows and the user's active technologies. It
 * then finds the matching scene object, either an owned technology or a buyable one, and
 * SetLevelParams fills the level, drawing and progress values from it. While research runs,
 * Subscribe adds normalized updates so RefreshOnNormalized keeps the countdown current, and
 * SetLevelParams resubscribes whenever that state flips.
 */
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Network.GameServer;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using UnityEngine;

namespace Assets.ViewModel.Base.Forms.ScientificCenter
{
	public class TechTreeElementContextTdr : RefreshableContext
	{
		private TreeElement _dataElement;

		public readonly BoolProperty IsTechData = new BoolProperty();

		public readonly IntProperty TechId = new IntProperty();

		public readonly StringProperty Name = new StringProperty();

		public readonly StringProperty Level = new StringProperty();

		public readonly StringProperty IconUrl = new StringProperty();

		public readonly BoolProperty IsInvented = new BoolProperty();

		public readonly BoolProperty IsReached = new BoolProperty();

		public readonly BoolProperty IsFullyUpgraded = new BoolProperty();

		public readonly BoolProperty IsDeveloped = new BoolProperty();

		public readonly IntProperty TextColorIndex = new IntProperty();

		public readonly BoolProperty IsAvailable = new BoolProperty();

		public readonly StringProperty DrawingsCount = new StringProperty();

		public readonly StringProperty Time = new StringProperty();

		public readonly BoolProperty ShowTime = new BoolProperty();

		public readonly StringProperty ProgressValue = new StringProperty();

		public readonly BoolProperty IsInProgress = new BoolProperty();

		public readonly FloatProperty StartValue = new FloatProperty();

		public readonly FloatProperty LeftTime = new FloatProperty();

		public readonly BoolProperty Left = new BoolProperty();

		public readonly BoolProperty Right = new BoolProperty();

		public readonly BoolProperty Top = new BoolProperty();

		public readonly BoolProperty Bottom = new BoolProperty();

		public readonly BoolProperty IsLeftActive = new BoolProperty();

		public readonly BoolProperty IsRightActive = new BoolProperty();

		public readonly BoolProperty IsTopActive = new BoolProperty();

		public readonly BoolProperty IsBottomActive = new BoolProperty();

		public readonly Property<Vector2> Coords = new Property<Vector2>();

		public readonly Property<Vector2> ShiftedCoords = new Property<Vector2>();

		private readonly SceneObjectFinder _soFinder = new SceneObjectFinder();

		private SceneObjectType _type;
		/// <summary>
		/// Null and unchanged values are ignored, so SetTypeParams runs only when a new type is
		/// actually assigned.
		/// </summary>
		public SceneObjectType Type
		{
			get { return _type; }
			set {
				if (_type != value && value != null)
				{
					_type = value;
					SetTypeParams();
				}
			}
		}

		protected override void Subscribe(UserReadContext user)
		{
			// Only technology changes whose TypeId matches this cell's type trigger an update.
			if (Type != null)
				Subscriber.Enable(user.Technologies.OnChanged, skill => skill.TypeId == Type.Id);
			if (IsInProgress)
			{
				// This depends on IsInProgress at subscription time, which is why SetLevelParams
				// resubscribes when that flag changes.
				Subscriber.EnableOnNormalized(user);
			}
		}

		public TechTreeElementContextTdr Set(TreeElement dataElement)
		{
			_dataElement = dataElement;
			Type = StaticData.GetObjectType(_dataElement.TypeId);
			MarkAsDirty();
			return this;
		}

		protected override void Refresh(UserReadContext user)
		{
			if (_dataElement == null)
			{
				return;
			}

			// For each direction, the presence flag shows whether the element has an arrow that
			// way. The active flag is written only when an arrow exists, so with no arrow it keeps
			// its earlier value.
			TreeElementArrow arrow = _dataElement.Arrows.Find(a => a.Direction == ArrowDirection.Left);
			Left.Set(null != arrow);
			if (Left)
				IsLeftActive.Set(user.Technologies.HasActiveTechnology(arrow.ParentTypeId));
			arrow = _dataElement.Arrows.Find(a => a.Direction == ArrowDirection.Right);
			Right.Set(null != arrow);
			if (Right)
				IsRightActive.Set(user.Technologies.HasActiveTechnology(arrow.ParentTypeId));
			arrow = _dataElement.Arrows.Find(a => a.Direction == ArrowDirection.Top);
			Top.Set(null != arrow);
			if (Top)
				IsTopActive.Set(user.Technologies.HasActiveTechnology(arrow.ParentTypeId));
			arrow = _dataElement.Arrows.Find(a => a.Direction == ArrowDirection.Bottom);
			Bottom.Set(null != arrow);
			if (Bottom)
				IsBottomActive.Set(user.Technologies.HasActiveTechnology(arrow.ParentTypeId));

			IsTechData.Set(Type != null);
			IsTechData.Set(_dataElement.TypeId != -1);

			if (IsTechData)
			{
				// An owned technology is looked up first. If the user has none, the buying object
				// for the static type is used instead, so cells not yet researched still show
				// level and drawing data.
				SceneObject so = user.Technologies[_dataElement.TypeId];
				if (so == null)
					so = user.Buying.GetBuyingObject(StaticData.GetObjectType(_dataElement.TypeId));
				if (so != null)
				{
					// The finder remembers the object so that SetLevelParams and
					// RefreshOnNormalized can fetch the user's current instance later.
					_soFinder.SetObject(so);
					SetLevelParams(user);
				}
			}

			// Refreshes the countdown at once instead of waiting for the next normalized tick.
			if (IsInProgress)
			{
				RefreshOnNormalized(user);
			}
		}

		protected override void RefreshOnNormalized(UserReadContext user)
		{
			var so = _soFinder.GetCorrespondingObject(user);
			if (so == null)
			{
				return;
			}

			if (so.ConstructionInfo.LeftTime.HasValue)
			{
				var timespan = so.ConstructionInfo.LeftTime.Value;
				// Only the Hours, Minutes and Seconds components are used. A span of 1 day, 2
				// hours, 3 minutes and 4 seconds shows as "02:03:04".
				Time.Set(string.Format("{0:00}:{1:00}:{2:00}", timespan.Hours, timespan.Minutes, timespan.Seconds));
				var progress = so.ConstructionInfo.Progress;
				// A progress of 45 becomes "45%". With no progress value the text is empty.
				ProgressValue.Set(progress.HasValue ? progress.Value + "%" : string.Empty);
			}
			else
				ProgressValue.Set(string.Empty);
		}

		private void SetTypeParams()
		{
			// When the app model is inactive, the type is still stored but its id, name and icon
			// are not copied.
			if (!Model.Base.AppModel.IsActive)
				return;

			TechId.Set(_type.Id);
			Name.Set(_type.Name);
			// The icon always comes from the level 1 entry of the type's graphics.
			IconUrl.Set(_type.GraphicsInfo.LevelDictionary[1].FrameName);
		}

		public void SetLevelParams(UserReadContext user)
		{
			SceneObject so = _soFinder.GetCorrespondingObject(user);
			if (so == null)
				return;

			//stats
			SceneObject soDrawing = user.Drawings.GetDrawingForTechnology(so.TypeId);
			int partsCount = 0;
			int partsCollected = 0;
			var drawing = StaticData.GetDrawingForTechnology(so.TypeId);
			// Without a static drawing for the technology, the method returns before touching any
			// level, color or progress property, so those keep their earlier values.
			if (drawing != null)
			{
				partsCount = drawing.DrawingInfo.PartsCount;
				partsCollected = soDrawing == null ? 0 : soDrawing.DrawingInfo.PartsCollected;
			}
			else
			{
				return;
			}
			// For example, 3 of 10 parts gives "3/10". If the user has no drawing object, the
			// collected count is 0.
			DrawingsCount.Set(partsCollected + "/" + partsCount);
			Level.Set(string.Format("{0} {1}/{2}", Localizer.Instance.Localize("form-formTechnologyInfo_level"), so.Level, so.MaxLevel));
			IsDeveloped.Set(so.Level > 0);
			IsInvented.Set(so.Level > 0);

			IsFullyUpgraded.Set(so.MaxLevel == so.Level);

			// Index 1 means fully upgraded, 2 means not researched and 0 means partly upgraded.
			// Because the max-level test comes first, a type with MaxLevel 0 and Level 0 gets 1.
			if (so.MaxLevel == so.Level)
				TextColorIndex.Set(1);
			else if (so.Level == 0)
				TextColorIndex.Set(2);
			else
				TextColorIndex.Set(0);

			//progress
			var wasInProgress = IsInProgress.Value;
			// The previous value was captured just above so the comparison at the end can detect a
			// change.
			IsInProgress.Set(so.ConstructionInfo.IsInProgress);
			ShowTime.Set(IsInProgress.Value);
			// A cell counts as reached when it can no longer be bought, has hit its one-time buy
			// limit, is already invented or is being researched.
			IsReached.Set(so.Buyable.Status == BuyableStatus.ObjectNotBuyable ||
				so.Buyable.Status == BuyableStatus.ObjectBuyAtOneTimeLimitReached ||
				IsInvented || IsInProgress);

			if (so.ConstructionInfo.LeftTime.HasValue && so.ConstructionInfo.Progress.HasValue)
			{
				// The percentage becomes a 0–1 fraction, for example 40 becomes 0.4. Without both
				// values, StartValue is 0 and LeftTime is infinite.
				StartValue.Set(so.ConstructionInfo.Progress.Value / 100.0f);
				LeftTime.Set((float)so.ConstructionInfo.LeftTime.Value.TotalSeconds);
			}
			else
			{
				StartValue.Set(0f);
				LeftTime.Set(float.PositiveInfinity);
			}

			// Because && binds tighter than ||, this reads as (no missing objects and level 0) or
			// in progress.
			IsAvailable.Set(so.Buyable.MissingObjects == null && so.Level == 0 || IsInProgress);

			// Resubscribing lets Subscribe add or drop the normalized updates that drive the
			// countdown.
			if (wasInProgress != IsInProgress.Value)
				MarkAsDirtyAndResubscribe();
		}

		public void OnOpenCallback()
		{
			// A TechId of -1 opens nothing. Otherwise the info form opens with FromTechTree set.
			if (TechId != -1)
				AppViewModel.Forms.Open(FormType.TechnologyInfoForm,
					new Assets.ViewModel.Base.Forms.TechInfo.TechInfoContext.State(Type) {FromTechTree = true});
		}
	}
}
