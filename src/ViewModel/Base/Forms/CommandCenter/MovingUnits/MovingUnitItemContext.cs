/*
 * Builds one row of the command center's moving-units list from a Unit. Set copies the unit's
 * identity into private fields and fills the bindable properties, calling SetTarget for the target
 * avatar and titles and handing timing to the nested UnitMoveProgressContext. The click handlers
 * (OnOpenCallback, OpenTroopsInfo, OnHelpClick) work only from those stored fields and never from
 * the Unit itself. A reinforcement request posted through CreateHelpRequest carries the unit's
 * grouping tag, which is the same tag Set checks when deciding whether to show the help action.
 */
using System;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Alliances.Commands;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Raids.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Popups;

namespace Assets.ViewModel.Base.Forms.CommandCenter.MovingUnits
{
	using Assets.Model.Base.Gameplay.Static.Data;
	
	public class MovingUnitItemContext : SimpleContext
	{
		/// <summary>
		/// Identity and order of the unit, captured in Set; OpenTroopsInfo passes them to the
		/// troops form and CreateHelpRequest uses them to look the unit up again.
		/// </summary>
		private long _targetId;
		private long _ownerId;
		private long _unitId;
		private MapObjectTypeId _targetTypeId;
		private MapPos _ownerMapPos;
		private TroopsOrderId _orderId;
		private bool _isShadow;

		public readonly AvatarExtendedContext TargetAvatarContext = new AvatarExtendedContext();
		public readonly AvatarContext CurrUserAvatarContext = new AvatarContext();
		public readonly UserNoteContext CurrUser = new UserNoteContext();
		public readonly BoolProperty CurrUserAvatarVisibility = new BoolProperty();
		public readonly UnitMoveProgressContext MoveProgress = new UnitMoveProgressContext();
		public readonly IntProperty OrderIdIndex = new IntProperty();
		public readonly StringProperty TargetTypeTitle = new StringProperty();
		public readonly StringProperty TargetName = new StringProperty();
		public readonly BoolProperty IsReturnOrder = new BoolProperty();
		public readonly ResourcesContext TradingResources = new ResourcesContext();
		public readonly BoolProperty IsTrading = new BoolProperty();
		public readonly BoolProperty IsClickable = new BoolProperty();
		public readonly BoolProperty IsOtherUserAgressiveAction = new BoolProperty();
		public readonly IntProperty TargetTypeId = new IntProperty();
		public readonly BoolProperty IsMonster = new BoolProperty();
		public readonly IntProperty MonsterLevel = new IntProperty();
		public readonly StringProperty MonsterSpriteUrl = new StringProperty();
		public readonly BoolProperty ContainsHeroSquad = new BoolProperty();

		/// <summary>
		/// Raised by OnOpenCallback with owner id, target id and unit id, in that order.
		/// </summary>
		public event Action<long, long, long> OnOpen;
		public event Action OnLoadLocations;

		public void Set(UserReadContext user, Unit unit)
		{
			_targetId = unit.TargetUserId;
			_ownerId = unit.OwnerUserId;
			_unitId = unit.UnitId;
			_targetTypeId = unit.TargetTypeId;
			_ownerMapPos = MapPos.Clone(unit.OwnerMapPos);
			if (unit.TroopsPayload != null)
			{
				_orderId = unit.TroopsPayload.Order;
				_isShadow = unit.TroopsPayload.IsShadow;
				// True only when the user is in an alliance, no alliance wall message yet carries
				// this unit's grouping tag, the unit targets the current user, and its order is
				// Occupation or Robbery; a successful CreateHelpRequest clears it.
				IsOtherUserAgressiveAction.Set(user.Alliance.HasAlliance && user.Alliance.Wall.Messages.FirstOrDefault(m => m.GroupingTag == AllianceWallMessage.GetUnitUniqueTag(unit) && m.GroupingTag != null) == null
					&& _targetId == AppModel.UserId && (_orderId == TroopsOrderId.Occupation || _orderId == TroopsOrderId.Robbery));

				// Robbery, Occupation, Intelligence and MissileStrike1 rows start as not
				// clickable; the later OR with ownership makes them clickable when the viewer owns
				// the unit.
				IsClickable.Set(unit.TroopsPayload.Order != TroopsOrderId.Robbery &&
				                unit.TroopsPayload.Order != TroopsOrderId.Occupation &&
				                unit.TroopsPayload.Order != TroopsOrderId.Intelligence &&
												unit.TroopsPayload.Order != TroopsOrderId.MissileStrike1);
			}
			if (unit.TradingPayload != null)
			{
				IsTrading.Set(true);
				TradingResources.Set(unit.TradingPayload.Resources);
			}
			OrderIdIndex.Set((int)UnitHelper.GetUnitOrderIdIndex(unit));
			TargetTypeId.Set((int)unit.TargetTypeId);
			// Since && binds tighter than ||, this reads (moving back and (target id 0 or owned by
			// the current user)) or owned by another user, so every unit of another user counts as
			// a return order.
			IsReturnOrder.Set(unit.StateMovingBack != null && (unit.TargetUserId == 0 || unit.OwnerUserId == AppModel.UserId) || unit.OwnerUserId != AppModel.UserId);
			CurrUser.Set(unit.OwnerUserId);

			// SetTarget can return early on a missing user note, location note or raid; the rest
			// of Set still runs, but TargetTypeTitle is left unset.
			SetTarget(user, unit.TargetTypeId, unit);

			// Shows the current user's avatar when another user's unit is heading to the current
			// user, or when a unit is moving back from a target with id 0.
			CurrUserAvatarVisibility.Set(_ownerId != AppModel.UserId && _targetId == AppModel.UserId
				|| unit.StateMovingBack != null && unit.TargetUserId == 0);
			CurrUserAvatarContext.Set(AppModel.UserNotes[AppModel.UserId]);

			MoveProgress.Set(unit, user);

			// Keeps the order-based result and adds the owner case.
			IsClickable.Set(IsClickable || user.Id == unit.OwnerUserId);

			IsMonster.Set(unit.DisplayType == UnitDisplayType.MonsterSlayer);

			if (IsMonster.Value)
			{
				// A monster target is stored as a negative TargetUserId, so the absolute value is
				// the location key. The monster fields are set only once the location note is loaded.
				var locationNote = AppModel.LocationNotes[Math.Abs(unit.TargetUserId)];
				
				if (locationNote != null)
				{
					StaticMonsterData monsterData = StaticData.Current.MonsterData;
					MonsterLevel.Set(monsterData.GetMonsterType(locationNote.MonsterInfo.MonsterTypeId).Level);
					MonsterSpriteUrl.Set(monsterData.GetMonsterSkinType(locationNote.MonsterInfo.MonsterSkinTypeId).SmallUrl);
				}
			}

			ContainsHeroSquad.Set(unit.ContainsHero);
		}

		public MovingUnitItemContext AddOLoadLocationsHandler(Action handler)
		{
			OnLoadLocations += handler;
			return this;
		}

		/// <summary>
		/// Chooses avatar and names by target kind: a user when TargetUserId is zero or more, a
		/// location when it is negative (keyed by its absolute value, so -42 reads
		/// LocationNotes[42]), or a raid keyed by TargetUserId itself.
		/// </summary>
		private void SetTarget(UserReadContext user, MapObjectTypeId mapObjTypeId, Unit unit)
		{
			var isCurrUserTarget = AppModel.UserId == unit.TargetUserId;
			var isBaby = false;
			// A shadow order from another user gets a shadow avatar instead of the real sender's.
			var isFakeTroopsOrder = unit.TroopsPayload != null
				&& unit.TroopsPayload.IsShadow
				&& unit.OwnerUserId != AppModel.UserId;
			switch (mapObjTypeId)
			{
				case MapObjectTypeId.UserOrLocation:
					if (unit.TargetUserId >= 0)
					{
						// For incoming units the row shows the sender's note, for own units the
						// receiver's.
						var targetUserNote = unit.OwnerUserId != AppModel.UserId ? AppModel.UserNotes[_ownerId] : AppModel.UserNotes[_targetId];

						if (isFakeTroopsOrder)
						{
							TargetAvatarContext.SetShadow();
						}
						else
						{
							TargetAvatarContext.Set(targetUserNote);
						}

						var tmpText = Localizer.Instance.Localize(TroopsLocalizationHelper.GetMovingUnitTargetTitle(isCurrUserTarget, unit, false));
						if (targetUserNote == null) return;
						// An owner id of 0 or below puts the localized shadow-units name into the
						// title instead of a user name.
						TargetName.Set(unit.OwnerUserId > 0 ? string.Format(tmpText, targetUserNote.UserName) : string.Format(tmpText, Localizer.Instance.Localize("controls-userAvatar_shadowUnitsName")));
					}
					else
					{
						var locationNote = AppModel.LocationNotes[Math.Abs(unit.TargetUserId)];
						if (locationNote == null)
						{
							// Without the location note the row gets no target avatar or names;
							// OnLoadLocations is raised so a subscriber can load location notes.
							OnLoadLocations.NullSafeInvoke();
							return;
						}
						TargetAvatarContext.Set(locationNote);
						// A location with tower info switches the title variant requested from
						// GetMovingUnitTargetTitle.
						isBaby = (locationNote.TowerInfo != null);
						// Falls back to the monster skin name when the location note has no name
						// of its own.
						TargetName.Set(Localizer.Instance.Localize(TroopsLocalizationHelper.GetMovingUnitTargetTitle(isCurrUserTarget,unit, isBaby), locationNote.Name ?? (string)StaticData.Current.MonsterData.GetMonsterSkinType(locationNote.MonsterInfo.MonsterSkinTypeId).Name));
					}
					break;

				case MapObjectTypeId.RaidLocation:
					var raid = user.Raids[unit.TargetUserId];
					if (raid == null) return;
					TargetAvatarContext.Set(raid);
					TargetName.Set(Localizer.Instance.Localize(TroopsLocalizationHelper.GetMovingUnitTargetTitle(isCurrUserTarget, unit, false), raid.Type.Name));
					break;
			}

			// Reached only when no branch returned early; isBaby is false except for a loaded
			// location with tower info.
			TargetTypeTitle.Set(Localizer.Instance.Localize(TroopsLocalizationHelper.GetMovingUnitTargetTitle(isCurrUserTarget, unit, isBaby)));
		}

		public void OnOpenCallback()
		{
			if (OnOpen != null)
			{
				OnOpen(_ownerId, _targetId, _unitId);
			}
		}

		/// <summary>
		/// Trading rows open nothing, and an incoming robbery shows a warning instead of details;
		/// otherwise the stored identity fields become the MovingTroopsForm state.
		/// </summary>
		public void OpenTroopsInfo()
		{
			if (IsTrading)
			{
				return;
			}
			if (_ownerId != AppModel.UserId && _orderId == TroopsOrderId.Robbery)
			{
				AppViewModel.Dialogs.OpenMessageBox(Localizer.Instance.Localize("forms-commandCenter-movingUnitsTab-robberyToUserSectorWarning"), DialogResult.Ok);
				return;
			}
			var st = new MovingTroopsContext.State { OwnerId = _ownerId, TargetId = _targetId, UnitId = _unitId, OrderId = _orderId, MapObjectType = _targetTypeId, IsShadow = _isShadow, OwnerMapPos = _ownerMapPos};
			AppViewModel.Forms.Open(FormType.MovingTroopsForm, st);
		}

		/// <summary>
		/// Only a Yes answer to the confirmation goes on to post the request.
		/// </summary>
		public void OnHelpClick()
		{
			AppViewModel.Dialogs.OpenMessageBox(Localizer.Instance.Localize("forms-clanBoard_sendRequestAlert"),
				new[]
				{
					new ButtonContext.AlertButtonData {Type = DialogResult.Yes},
					new ButtonContext.AlertButtonData {Type = DialogResult.No}
				},
				result =>
				{
					if (result == DialogResult.Yes)
					{
						CreateHelpRequest();
					}
				});
		}

		/// <summary>
		/// Looks the unit up again by its stored identity inside a read scope; if it is no longer
		/// found, nothing is posted.
		/// </summary>
		private void CreateHelpRequest()
		{
			Unit unit;
			using (var r = AppModel.ReadUser())
			{
				unit = r.Units.GetUnit(_unitId, _ownerId, _targetId, _isShadow, _ownerMapPos);
			}
			if (unit == null)
			{
				return;
			}

			var note = AppModel.UserNotes[_ownerId];
			// GroupingTag is the tag Set looks for on the wall, so rows built after this message
			// exists keep IsOtherUserAgressiveAction false; EventTime is server time plus the
			// remaining time, or null when that time is unknown.
			var message = new AllianceWallMessage
			{
				TypeId = WallMessageTypeId.TroopsRequestReinforcementAuto,
				MapPos = note?.MapPos,
				Icon = WallMessageIconTypeId.Deffence,
				GroupId = WallMessageGroupId.Troops,
				EventTime = unit.LeftTime != null ? AppModel.ServerTime.UtcNow + unit.LeftTime : null,
				GroupingTag = AllianceWallMessage.GetUnitUniqueTag(unit),
			};

			var cmd = new AllianceWallAddCmd(message)
				.IfOk((cmd1) =>
				{
					// Hides the help action in this row as soon as the command succeeds, without
					// waiting for a rebuild.
					IsOtherUserAgressiveAction.Set(false);
				});
			cmd.Execute();
		}
	}
}
