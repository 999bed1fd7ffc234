/*
 * Popup view-model that shows one artifact's details and the action buttons that fit where the
 * artifact sits. Set opens a user read context once and passes it to the current state object,
 * whose Apply fills the name, rareness, level, price, bonus, duration, warnings and the
 * show/enable button flags. Arsenal states look up a concrete owned artifact by scene-object id
 * and copy their slot id and listener into the context. Non-arsenal states only describe an
 * artifact type from static data. Button handlers forward SlotId to the listener and close the
 * popup, and selling first asks for confirmation when the sale price would not fit into the user's
 * resources.
 */
using System.Text;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Artifacts;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Forms.Artifacts;

namespace Assets.ViewModel.Base.Popups
{
	public class ArtifactNavigationContext : PopupContext<ArtifactNavigationContext.StateBase>
	{
		/// <summary>
		/// Overwritten by ArsenalState.Apply. NonArsenalState.Apply never sets them, so with the
		/// constructor defaults (null, -1) every listener-based handler returns without doing
		/// anything.
		/// </summary>
		public IListener Listener;
		public int SlotId;

		public readonly ArtifactCellContext Artifact = new ArtifactCellContext();
		public readonly ArtifactBonusDescriptionContext Bonus = new ArtifactBonusDescriptionContext();
		public readonly StringProperty ArtifactName = new StringProperty();
		public readonly StringProperty ArtifactType = new StringProperty();
		public readonly StringProperty ArtifactDuration = new StringProperty();
		public readonly StringProperty ArtifactLevel = new StringProperty();
		/// <summary>
		/// Holds the artifact's selling price, set in SetObjectType; OnSellClicked checks these
		/// resources before selling.
		/// </summary>
		public readonly ResourcesContext Price = new ResourcesContext();
		public readonly BoolProperty HasWarnings = new BoolProperty(false);
		public readonly StringProperty Warnings = new StringProperty();

		/// <summary>
		/// Apply only ever sets the flags its state cares about and resets none of the others, so a
		/// flag a state does not touch keeps whatever value it already had.
		/// </summary>
		public readonly BoolProperty ShowUseButton = new BoolProperty();
		public readonly BoolProperty ShowToStorageButton = new BoolProperty();
		public readonly BoolProperty ShowTakeBackButton = new BoolProperty();
		public readonly BoolProperty ShowRemoveButton = new BoolProperty();
		public readonly BoolProperty ShowSellButton = new BoolProperty();
		public readonly BoolProperty ShowOpenInArsenalButton = new BoolProperty();

		public readonly BoolProperty EnableUseButton = new BoolProperty();
		public readonly BoolProperty EnableToStorageButton = new BoolProperty();

		public ArtifactNavigationContext()
		{
			Listener = null;
			SlotId = -1;
		}

		/// <summary>
		/// The read context is disposed as soon as Apply returns, so states must read everything
		/// they need during Apply and must not keep the user object.
		/// </summary>
		protected override void Set()
		{
			using (UserReadContext userContext = AppModel.ReadUser())
				CurrentState.Apply(this, userContext);
		}

		public void OnUseClicked()
		{
			if (Listener==null)
				return;
			Listener.OnUse(SlotId);
			Close(false);
		}

		public void OnToStorageClicked()
		{
			if (Listener==null)
				return;
			Listener.OnToStorage(SlotId);
			Close(false);
		}

		/// <summary>
		/// Sells at once when Price fits into the user's resources. Otherwise it asks Yes/No, and
		/// the popup stays open until the answer arrives.
		/// </summary>
		public void OnSellClicked()
		{
			if (Listener == null)
			{
				return;
			}

			bool canAddWithoutLost;
			using (UserReadContext userContext = AppModel.ReadUser())
				canAddWithoutLost = userContext.Resources.CanAddWithoutLost(Price.Resources);

			// The check uses the Price shown in the popup rather than re-reading static data, so
			// it matches what the player sees.
			if (!canAddWithoutLost)
			{
				AppViewModel.Dialogs.OpenMessageBox(
					Localization.Get("quests_claimReward_resources_warning_message"),
					new[]
				    {
					    new ButtonContext.AlertButtonData
					    {
						    Type = DialogResult.Yes,
					    },

					    new ButtonContext.AlertButtonData
					    {
						    Type = DialogResult.No,
					    },
				    },
				    result =>
				    {
					    // Only Yes sells and closes. Any other result leaves this popup open with
					    // nothing sold.
					    if (result == DialogResult.Yes)
					    {
						    Listener.OnSell(SlotId);
						    Close(false);
					    }
				    });

				return;
			}

			Listener.OnSell(SlotId);
			Close(false);
		}

		public void OnRemoveClicked()
		{
			if (Listener==null)
				return;
			Listener.OnRemove(SlotId);
			Close(false);
		}

		public void OnTakeBackClicked()
		{
			if (Listener==null)
				return;
			Listener.OnTakeBack(SlotId);
			Close(false);
		}

		/// <summary>
		/// Needs no listener, which is why it also works for the listener-less
		/// AsOpenInArsenalPrompt state. The scan stops at the first active building of the arsenal
		/// type.
		/// </summary>
		public void OnOpenArsenalClicked()
		{
			bool hasAcrsenal = false;
			using (UserReadContext userContext = AppModel.ReadUser())
			{
				System.Collections.Generic.IEnumerable<SceneObject> buildings = userContext.Sector.GetActiveBuildings();
				foreach (SceneObject building in buildings)
				{
					if (building.TypeId != BuildingTypeId.BuildingIdArsenal)
						continue;
					hasAcrsenal = true;
					break;
				}
			}

			if (hasAcrsenal)
			{
				// This popup is closed before the artifacts form opens with a fresh state. Without
				// an arsenal, only a notification is pushed and the popup stays open.
				Close(false);
				AppViewModel.Forms.Open(FormType.ArtifactsForm, new ArtifactsContext.State());
			}
			else
				AppModel.Notifications.Push("Artifact_ArsenalBuildingNeeded", NotificationGroupId.None);
		}

		public void OnCloseClick()
		{
			Close(false);
		}

		#region nested types

		/// <summary>
		/// Strategy for filling the context. The popup's CurrentState decides which fields and
		/// buttons appear.
		/// </summary>
		public abstract class StateBase
		{
			#region interface

			public abstract void Apply(ArtifactNavigationContext context, UserReadContext user);

			#endregion

			#region protected

			protected StateBase()
			{
			}

			/// <summary>
			/// Returns silently if the context, the type or its artifact info is null, leaving the
			/// name, type, level, price and duration with their previous values.
			/// </summary>
			protected void SetObjectType(ArtifactNavigationContext context, SceneObjectType objectType)
			{
				if (context==null)
					return;
				if (objectType==null)
					return;
				ArtifactTypeInfo artifactInfo = objectType.ArtifactInfo;
				if (artifactInfo==null)
					return;
				context.ArtifactName.Set(objectType.Name);
				context.ArtifactType.Set(ArtifactUtils.GetRarenessNameById(artifactInfo.Rareness));
				context.ArtifactLevel.Set(artifactInfo.Level);
				context.Price.Set(artifactInfo.SellingPrice);
				SetDuration(context, objectType);
			}

			/// <summary>
			/// A null ActiveDays shows as 0. Otherwise the value goes through TimeSpan and back to
			/// days, e.g. 3 gives "3 " followed by the localized day word and a trailing space.
			/// </summary>
			private void SetDuration(ArtifactNavigationContext context, SceneObjectType objectType)
			{
				double days = 0;
				if (objectType.ArtifactInfo.ActiveDays != null)
					days = System.TimeSpan.FromDays((double)objectType.ArtifactInfo.ActiveDays).TotalDays;
				string text = string.Format("{0} {1} ", days, Localizer.SafeLocalize("utils-common-dateUtils-day"));
				context.ArtifactDuration.Set(text);
			}

			#endregion
		}

		/// <summary>
		/// Holds the owned artifact's id plus the slot id and listener that Apply copies into the
		/// context, so the button handlers can report back which slot was acted on.
		/// </summary>
		public abstract class ArsenalState : StateBase
		{
			public long SceneObjectId;
			public int SlotId;
			public IListener Listener;

			#region interface

			protected abstract void DoApply(ArtifactNavigationContext context, UserReadContext user, SceneObject sceneObject);
			protected abstract string GatherWarnings(ArtifactNavigationContext context, UserReadContext user);

			#endregion

			#region public

			protected ArsenalState(long sceneObjectId, int slotId, IListener listener)
			{
				SceneObjectId = sceneObjectId;
				SlotId = slotId;
				Listener = listener;
			}

			/// <summary>
			/// Sealed, so subclasses change behaviour only through GatherWarnings and DoApply. The
			/// order is: cell, bonus and type fields, then slot and listener, then warnings, then
			/// buttons. If the artifact id is no longer found, nothing is changed.
			/// </summary>
			public sealed override void Apply(ArtifactNavigationContext context, UserReadContext user)
			{
				if (user==null)
					return;
				SceneObject sceneObject = user.ArtifactData.GetArtifact(SceneObjectId);
				if (context==null || sceneObject==null)
					return;
				context.Artifact.FillCell(sceneObject);
				context.Bonus.Init(sceneObject);
				SetObjectType(context, StaticData.GetObjectType(sceneObject.TypeId));
				context.SlotId = SlotId;
				context.Listener = Listener;
				string warnings = GatherWarnings(context, user);
				context.Warnings.Set(warnings);
				// Warnings are joined with line breaks, so any non-empty text turns the warning
				// block on.
				context.HasWarnings.Set(!string.IsNullOrEmpty(warnings));
				DoApply(context, user, sceneObject);
			}

			/// <summary>
			/// True when the artifact's selling price cannot be added to the user's resources
			/// without loss. A missing type or missing artifact info counts as no warning.
			/// </summary>
			protected bool IsNotOptimalSell(UserReadContext user)
			{
				SceneObject artefact = user.ArtifactData.GetArtifact(SceneObjectId);
				SceneObjectType type = StaticData.GetObjectType(artefact.TypeId);
				if (type==null) return false;
				ArtifactTypeInfo info = type.ArtifactInfo;
				if (info==null) return false;
				return !user.Resources.CanAddWithoutLost(info.SellingPrice);
			}

			#endregion
		}

		/// <summary>
		/// Describes an artifact type that is not tied to an owned object, so no slot id or
		/// listener is supplied and no action buttons are shown.
		/// </summary>
		public class NonArsenalState : StateBase
		{
			public int SceneObjectTypeId;

			#region public

			public NonArsenalState(int objectTypeId)
			{
				SceneObjectTypeId = objectTypeId;
			}

			public override void Apply(ArtifactNavigationContext context, UserReadContext user)
			{
				if (context==null || user==null)
					return;
				// The same type object feeds the cell, the bonus and SetObjectType. SetObjectType
				// skips a null type on its own.
				SceneObjectType sceneObjectType = StaticData.GetObjectType(SceneObjectTypeId);
				context.Artifact.FillCell(sceneObjectType);
				context.Bonus.Init(sceneObjectType);
				SetObjectType(context, sceneObjectType);
			}

			#endregion
		}

		public class InStorageState : ArsenalState
		{
			protected bool ActiveSlotsAvailable;

			#region public

			public InStorageState(long sceneObjectId, int slotId, IListener listener, bool activeSlotsAvailable) : base(sceneObjectId, slotId, listener)
			{
				ActiveSlotsAvailable = activeSlotsAvailable;
			}

			#endregion

			#region protected

			/// <summary>
			/// Use is always shown but is enabled only when an active slot is free and the type's
			/// level is no higher than the user's, e.g. an artifact of level 5 with the user at
			/// level 4 gives a disabled button. Sell is shown only when CanBeSold allows it.
			/// </summary>
			protected override void DoApply(ArtifactNavigationContext context, UserReadContext user, SceneObject sceneObject)
			{
				bool isExpOk = false;
				SceneObjectType objectType = StaticData.GetObjectType(sceneObject.TypeId);
				ArtifactTypeInfo artifactTypeInfo = objectType.ArtifactInfo;
				isExpOk = artifactTypeInfo.Level <= user.Experience.Level;
				context.ShowUseButton.Set(true);
				context.ShowSellButton.Set(ArtifactWrapperReadOnly.CanBeSold(sceneObject));
				context.EnableUseButton.Set(ActiveSlotsAvailable && isExpOk);
			}

			/// <summary>
			/// Adds up to three independent lines. When none apply, the builder stays empty and
			/// HasWarnings becomes false.
			/// </summary>
			protected override string GatherWarnings(ArtifactNavigationContext context, UserReadContext user)
			{
				StringBuilder sb = new StringBuilder();
				if (!ActiveSlotsAvailable)
				{
					sb.AppendLine(Localization.Get("artifactsForm_warningNotEnoughActiveSlots"));
				}
				SceneObject artifact = user.ArtifactData.GetArtifact(SceneObjectId);
				if (user.Experience.Level < ArtifactWrapperReadOnly.GetArtifactLevel(artifact))
				{
					sb.AppendLine(Localization.Get("artifactsForm_warningNotEnoughLevel"));
				}
				if (IsNotOptimalSell(user))
				{
					sb.AppendLine(Localization.Get("artifactsForm_warningNeedWarehouse"));
				}
				return sb.ToString();
			}

			#endregion
		}

		public class InSlotInactiveState : ArsenalState
		{
			#region public

			public InSlotInactiveState(long sceneObjectId, int slotId, IListener listener) : base(sceneObjectId, slotId, listener)
			{
			}
			
			#endregion

			#region protected

			/// <summary>
			/// An inactive slotted artifact can always be taken back and can also be sold when
			/// CanBeSold allows it.
			/// </summary>
			protected override void DoApply(ArtifactNavigationContext context, UserReadContext user, SceneObject sceneObject)
			{
				context.ShowSellButton.Set(ArtifactWrapperReadOnly.CanBeSold(sceneObject));
				context.ShowTakeBackButton.Set(true);
			}

			protected override string GatherWarnings(ArtifactNavigationContext context, UserReadContext user)
			{
				return IsNotOptimalSell(user) ? Localization.Get("artifactsForm_warningNeedWarehouse") : string.Empty;
			}

			#endregion
		}

		public class InSlotActiveState : ArsenalState
		{
			protected bool IsStorageSlotsAvailable;

			#region public

			public InSlotActiveState(long sceneObjectId, int slotId, IListener listener, bool isStorageSlotsAvailable) : base(sceneObjectId, slotId, listener)
			{
				IsStorageSlotsAvailable = isStorageSlotsAvailable;
			}

			#endregion

			#region protected

			/// <summary>
			/// Exactly one of To Storage or Remove is shown, chosen by LeftLessThanDay. The To
			/// Storage button is enabled only when a storage slot is free.
			/// </summary>
			protected override void DoApply(ArtifactNavigationContext context, UserReadContext user, SceneObject sceneObject)
			{
				context.ShowToStorageButton.Set(!sceneObject.ConstructionInfo.LeftLessThanDay);
				context.ShowRemoveButton.Set(sceneObject.ConstructionInfo.LeftLessThanDay);
				context.EnableToStorageButton.Set(IsStorageSlotsAvailable);
			}

			/// <summary>
			/// With less than a day left, only the not-enough-time line appears. Otherwise the
			/// time-subtraction line is always added, optionally after the need-slot line, so this
			/// state always produces at least one warning.
			/// </summary>
			protected override string GatherWarnings(ArtifactNavigationContext context, UserReadContext user)
			{
				SceneObject artefact = user.ArtifactData.GetArtifact(SceneObjectId);
				StringBuilder sb = new StringBuilder();
				bool leftLessThanDay = artefact.ConstructionInfo.LeftLessThanDay;
				if (leftLessThanDay)
				{
					sb.AppendLine(Localization.Get("artifactsForm_warningNotEnoughTime"));
				}
				else
				{
					if (!IsStorageSlotsAvailable)
					{
						sb.AppendLine(Localization.Get("artifactsForm_warningNeedSlot"));
					}
					sb.AppendLine(Localization.Get("artifactsForm_warningAboutTimeSubstraction"));
				}

				return sb.ToString();
			}

			#endregion
		}

		public class InTempStorage : ArsenalState
		{
			protected bool IsStorageSlotsAvailable;

			#region public

			public InTempStorage(long sceneObjectId, int slotId, IListener listener, bool isStorageSlotsAvailable) : base(sceneObjectId, slotId, listener)
			{
				IsStorageSlotsAvailable = isStorageSlotsAvailable;
			}

			#endregion

			#region protected

			/// <summary>
			/// Only the To Storage action is offered, and it is enabled only when a storage slot is
			/// free; the need-slot warning explains a disabled button.
			/// </summary>
			protected override void DoApply(ArtifactNavigationContext context, UserReadContext user, SceneObject sceneObject)
			{
				context.ShowToStorageButton.Set(true);
				context.EnableToStorageButton.Set(IsStorageSlotsAvailable);
			}

			protected override string GatherWarnings(ArtifactNavigationContext context, UserReadContext user)
			{
				return !IsStorageSlotsAvailable ? Localization.Get("artifactsForm_warningNeedSlot") : string.Empty;
			}
			#endregion
		}

		/// <summary>
		/// Shows the type-only view plus the Open in Arsenal button, whose handler works without a
		/// listener.
		/// </summary>
		public class AsOpenInArsenalPrompt : NonArsenalState
		{
			#region public

			public AsOpenInArsenalPrompt(int objectTypeId) : base(objectTypeId)
			{
			}

			public override void Apply(ArtifactNavigationContext context, UserReadContext user)
			{
				base.Apply(context, user);
				context.ShowOpenInArsenalButton.Set(true);
			}

			#endregion
		}

		/// <summary>
		/// Each callback receives the slot id copied from the arsenal state, and the popup closes
		/// right after the callback returns.
		/// </summary>
		public interface IListener
		{
			void OnUse(int slotId);
			void OnToStorage(int slotId);
			void OnSell(int slotId);
			void OnRemove(int slotId);
			void OnTakeBack(int slotId);
		}

		#endregion
	}
}
