/*
 * Popup view-models for the global map: a menu for another player's unit in transit, a mine
 * location menu, a raid location menu and a player sector menu. The generic base keeps the shown
 * note. Assigning a different note sets NoteChanged and asks for a refresh and resubscribe.
 * Subclasses read NoteChanged in Refresh before calling base.Refresh, which clears it. Subscribe
 * methods request notes that are not cached and enable refreshes for them, and Refresh fills the
 * bindable properties. Action handlers validate orders through the user-interaction checks, close
 * the popup, then open the send-troops, radar or mail forms.
 */
using System;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Notification;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Locations;
using Assets.Model.Base.Gameplay.Locations.Mines;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.Model.Base.Gameplay.Misc;
using Assets.Model.Base.Gameplay.Raids.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay.UserInteractions;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Controls.MainScene;
using Assets.ViewModel.Base.Controls.MainScene.Map;
using Assets.ViewModel.Base.Forms.Mail;
using Assets.ViewModel.Base.Forms.Radar;
using Assets.ViewModel.Base.Popups;
using Assets.Views.Base.Forms;

namespace Assets.ViewModel.Base.Forms.GlobalMapMenu
{
	/// <summary>
	/// Menu for a unit found by AppModel.Map.GetExtUnit, showing its sender, its target and the
	/// action it is on. The state carries only the unit entity id, and the unit is looked up again
	/// on every Subscribe and Refresh.
	/// </summary>
	public class GlobalMapExtUnitMenuContext : PopupContextRefreshable<GlobalMapExtUnitMenuContext.State>
	{
		public class State
		{
			public long UnitEntityId;
		}

		/// <summary>
		/// The two loaded flags carry over from one refresh to the next, so sender and target can
		/// resolve in separate refreshes. IsLoaded turns true once both have been seen.
		/// </summary>
		private bool _fromLoaded;
		private bool _toLoaded;
		public readonly AvatarExtendedContext AvatarContextFrom = new AvatarExtendedContext();
		public readonly StringProperty NameFrom = new StringProperty();
		public readonly AvatarExtendedContext AvatarContextTo = new AvatarExtendedContext();
		public readonly StringProperty NameTo = new StringProperty();
		public readonly StringProperty ActionTitle = new StringProperty();
		public readonly BoolProperty IsMovingBack = new BoolProperty();
		public readonly BoolProperty IsLoaded = new BoolProperty();
		public readonly IntProperty UnitType = new IntProperty();

		/// <summary>
		/// Does nothing; all data comes from CurrentState in Subscribe and Refresh.
		/// </summary>
		protected override void Set()
		{
		}

		/// <summary>
		/// Uses the same three guards as Refresh: the unit must exist, have a LeftTime and target a
		/// user or location. Otherwise no notes are requested.
		/// </summary>
		protected override void Subscribe(UserReadContext user)
		{
			Unit extUnit = AppModel.Map.GetExtUnit(CurrentState.UnitEntityId);
			if (extUnit == null)
			{
				return;
			}
			if (extUnit.LeftTime == null)
			{
				return;
			}
			if (extUnit.TargetTypeId != MapObjectTypeId.UserOrLocation)
			{
				return;
			}
			// A positive owner id is a player. If that player's note is not cached, a NoteAdded
			// filter for that id is enabled and a delayed request is sent. Owners of zero or less
			// are shown as shadow units in Refresh and need no note.
			if (extUnit.OwnerUserId > 0L && !AppModel.UserNotes.Contains(extUnit.OwnerUserId))
			{
				Subscriber.Enable<long>(AppModel.UserNotes.NoteAdded, delegate(long id)
				{
					return id == extUnit.OwnerUserId;
				});
				AppModel.UserNotes.DelayedRequest(extUnit.OwnerUserId);
			}
			// The sign of TargetUserId gives the target kind. A positive value is a user id, and a
			// negative value is a location id with its sign flipped, so -42 means location 42.
			long targetUserId = extUnit.TargetUserId;
			if (targetUserId > 0L)
			{
				if (!AppModel.UserNotes.Contains(targetUserId))
				{
					Subscriber.Enable<long>(AppModel.UserNotes.NoteAdded, delegate(long id)
					{
						return id == targetUserId;
					});
					AppModel.UserNotes.DelayedRequest(targetUserId);
				}
				return;
			}
			// A TargetUserId of 0 also reaches here and gives locationId 0.
			long locationId = -targetUserId;
			if (!AppModel.LocationNotes.Contains(locationId))
			{
				Subscriber.Enable<long>(AppModel.LocationNotes.NoteAdded, delegate(long id)
				{
					return id == locationId;
				});
				AppModel.LocationNotes.DelayedRequest(locationId);
			}
		}

		protected override void Refresh(UserReadContext user)
		{
			Unit extUnit = AppModel.Map.GetExtUnit(CurrentState.UnitEntityId);
			if (extUnit == null)
			{
				return;
			}
			if (extUnit.LeftTime == null)
			{
				return;
			}
			if (extUnit.TargetTypeId != MapObjectTypeId.UserOrLocation)
			{
				return;
			}
			// With no player owner, the avatar switches to the shadow look and the name to the
			// localized shadow-units text. The sender counts as loaded at once.
			if (extUnit.OwnerUserId > 0L)
			{
				UserNote userNote = AppModel.UserNotes[extUnit.OwnerUserId];
				if (userNote != null)
				{
					this.AvatarContextFrom.Set(userNote);
					this.NameFrom.Set(userNote.UserName);
					this._fromLoaded = true;
				}
			}
			else
			{
				this.AvatarContextFrom.SetShadow();
				this.NameFrom.Set(Localizer.Instance.Localize("controls-userAvatar_shadowUnitsName"));
				this._fromLoaded = true;
			}
			// A missing user note does not stop the method, so the other properties still refresh
			// while _toLoaded stays false.
			long targetUserId = extUnit.TargetUserId;
			if (targetUserId > 0L)
			{
				UserNote targetNote = AppModel.UserNotes[targetUserId];
				if (targetNote != null)
				{
					this.AvatarContextTo.Set(targetNote);
					this.NameTo.Set(targetNote.UserName);
					this._toLoaded = true;
				}
			}
			else if (extUnit.TargetUserId < 0L)
			{
				// A missing location note returns early. IsLoaded, IsMovingBack, UnitType and
				// ActionTitle then keep their earlier values until the note arrives and a later
				// refresh runs.
				LocationNote locationNote = AppModel.LocationNotes[-targetUserId];
				if (locationNote == null)
				{
					return;
				}
				this.AvatarContextTo.Set(locationNote);
				if (locationNote.IsMonster)
				{
					// Monster locations take their display name from the static skin type. If the
					// skin id is unknown, NameTo keeps its earlier value but the target still
					// counts as loaded.
					MonsterSkinType monsterSkinType = StaticData.Current.MonsterData.GetMonsterSkinType(locationNote.MonsterInfo.MonsterSkinTypeId);
					if (monsterSkinType != null)
					{
						this.NameTo.Set((string)monsterSkinType.Name);
					}
				}
				else
				{
					this.NameTo.Set(locationNote.Name);
				}
				this._toLoaded = true;
			}
			// Example: the owner note arrives first, so from is true and to is false, and IsLoaded
			// is false. After the target note arrives and a refresh runs, both are true and
			// IsLoaded is true.
			this.IsLoaded.Set(this._fromLoaded && this._toLoaded);
			this.IsMovingBack.Set(extUnit.StateMovingBack != null);
			this.UnitType.Set((int)GlobalMapUnitTypeExt.FromUnit(extUnit));
			this.ActionTitle.Set(Localizer.Instance.Localize(GlobalMapUnitTypeExt.ActionNameFromUnit(extUnit)));
		}

		private void ClosePopup()
		{
			this.Close(true);
		}
	}

	/// <summary>
	/// Menu for a mine location. When the location is passed to the order checks and the send form
	/// as a UserOrLocation target, its id is negated.
	/// </summary>
	public class GlobalMapLocationMenuContext : GlobalMapMenuContext<LocationNote>
	{
		public readonly AvatarContext Avatar = new AvatarContext();
		public readonly IntProperty MineTypeIndex = new IntProperty();
		public readonly DoubleProperty ExpireTime = new DoubleProperty();
		public readonly StringProperty LocationName = new StringProperty();
		public readonly StringProperty LocationStatus = new StringProperty();
		public readonly StringProperty SupplyHeader = new StringProperty();
		public readonly StringProperty ResourceCapacity = new StringProperty();
		public readonly FloatProperty LocationProgress = new FloatProperty();
		public readonly StringProperty MissileStrikesAvailable = new StringProperty();
		public readonly BoolProperty IsMy = new BoolProperty();
		public readonly BoolProperty IsOccupied = new BoolProperty();
		public readonly BoolProperty IsOccupiedByOtherPlayer = new BoolProperty();
		public readonly BoolProperty IsOccupationDeprecated = new BoolProperty();
		public readonly BoolProperty IsReconDeprecated = new BoolProperty();
		public readonly BoolProperty IsMissileStrikeEnable = new BoolProperty();
		protected override bool NullableState
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Only normalized-state updates are enabled here. RefreshOnNormalized then recalculates
		/// capacity and the missile-strike count without the full Refresh.
		/// </summary>
		protected override void Subscribe(UserReadContext user)
		{
			this.Subscriber.EnableOnNormalized(user);
		}

		protected override void RefreshOnNormalized(UserReadContext user)
		{
			this.UpdateCapacity(user);
			MissileStrikesAvailable.Set(user.Interactions.GetAggressiveActionsCount(ActionType.MissileStrike));
		}

		protected override void Refresh(UserReadContext user)
		{
			// ExpireTime changes only when a stop time exists, and keeps its earlier value
			// otherwise.
			TimeSpan? leftMineStopTime = AppModel.LocationNotes.GetLeftMineStopTime(base.Note);
			if (leftMineStopTime != null)
			{
				this.ExpireTime.Set(leftMineStopTime.Value.TotalSeconds);
			}
			long? occupantUserId = base.Note.OccupantUserId;
			// The mine counts as occupied only if the occupant's note is cached. An OccupantUserId
			// whose note is missing is treated as a free mine.
			UserNote userNote = (occupantUserId == null) ? null : AppModel.UserNotes[occupantUserId.Value];
			IsOccupied.Set(userNote != null);
			IsMy.Set(userNote != null && userNote.Id == user.Id);
			IsOccupiedByOtherPlayer.Set(IsOccupied.Value && !IsMy.Value);
			// When the mine is free both deprecation flags are cleared.
			if (IsOccupied.Value)
			{
				UserNote.UserNoteStatus userNoteStatus = AppModel.UserNotes.GetUserNoteStatus(userNote.Id);
				// Occupation and recon are both turned off for the user's own mine and for mines
				// held by an ally or an embassy friend.
				IsOccupationDeprecated.Set(userNoteStatus == UserNote.UserNoteStatus.Ally || userNoteStatus == UserNote.UserNoteStatus.EmbassyFriend || IsMy.Value);
				IsReconDeprecated.Set(userNoteStatus == UserNote.UserNoteStatus.Ally || userNoteStatus == UserNote.UserNoteStatus.EmbassyFriend || IsMy.Value);
			}
			else
			{
				IsOccupationDeprecated.Set(false);
				IsReconDeprecated.Set(false);
			}
			this.Avatar.Set(userNote);
			this.LocationName.Set(base.Note.Name);
			MissileStrikesAvailable.Set(user.Interactions.GetAggressiveActionsCount(ActionType.MissileStrike));
			IsMissileStrikeEnable.Set(AppModel.Settings.Features.IsMissilesEnabled);
			// MineTypeIndex stores the MineKindId as an int, and UpdateSupplyHeader casts it back.
			// If the mine type is unknown, the earlier index stays.
			MineType mineType = StaticData.Current.MineData.GetMineType(base.Note.MineInfo.TypeId);
			if (mineType != null)
			{
				this.MineTypeIndex.Set((int)mineType.Kind);
			}
			// These calls must come after the flags and MineTypeIndex above. UpdateStatus reads
			// IsOccupied and IsMy, and UpdateSupplyHeader reads MineTypeIndex.
			this.UpdateCapacity(user);
			this.UpdateStatus();
			this.UpdateSupplyHeader();
			base.Refresh(user);
		}

		private void UpdateCapacity(UserReadContext user)
		{
			// Remaining resources are rounded for the text, while the progress bar uses the
			// unrounded ratio. Example: 1234.6 left of 5000 gives "1235/5000" and a progress of
			// 0.24692.
			this.ResourceCapacity.Set(string.Format("{0}/{1}", Math.Round(user.Locations.GetMineRemainingResources(base.Note)), base.Note.MineInfo.ResourceTotal));
			this.LocationProgress.Set((float)(user.Locations.GetMineRemainingResources(base.Note) / base.Note.MineInfo.ResourceTotal));
		}

		private void UpdateStatus()
		{
			string toLocalize = "forms-formRadar_itemRenderer_radarItemRendererView_mine_free";
			if (IsOccupied.Value)
			{
				if (IsMy.Value)
				{
					toLocalize = "forms-formRadar_itemRenderer_radarItemRendererView_mine_occupied_you";
				}
				else
				{
					// OccupantUserId.Value is read only in this branch, and IsOccupied being true
					// means the occupant id was present.
					switch (AppModel.UserNotes.GetUserNoteStatus(base.Note.OccupantUserId.Value))
					{
					case UserNote.UserNoteStatus.Ally:
					case UserNote.UserNoteStatus.EmbassyFriend:
						toLocalize = "forms-formRadar_itemRenderer_radarItemRendererView_mine_occupied_ally";
						break;
					case UserNote.UserNoteStatus.Enemy:
						toLocalize = "forms-formRadar_itemRenderer_radarItemRendererView_mine_occupied_enemy";
						break;
					default:
						toLocalize = "forms-formRadar_itemRenderer_radarItemRendererView_mine_occupied_neutral";
						break;
					}
				}
			}
			this.LocationStatus.Set(Localization.Get(toLocalize));
		}

		private void UpdateSupplyHeader()
		{
			// Artifact mines show their highest artifact rareness, wrapped in [b]…[-] markup and
			// inserted into a localized supply template. A missing rareness, or one not listed,
			// shows as regular.
			MineKindId mineKindId = (MineKindId)this.MineTypeIndex.Value;
			if (mineKindId == MineKindId.Artifact)
			{
				string toLocalize = "artifactRareness_regular";
				ArtifactRareness? maxArtifactRareness = base.Note.MineInfo.MaxArtifactRareness;
				if (maxArtifactRareness != null)
				{
					switch (maxArtifactRareness.Value)
					{
					case ArtifactRareness.Rare:
						toLocalize = "artifactRareness_rare";
						break;
					case ArtifactRareness.Unique:
						toLocalize = "artifactRareness_unique";
						break;
					case ArtifactRareness.Set:
						toLocalize = "artifactRareness_set";
						break;
					}
				}
				this.SupplyHeader.Set(Localizer.Instance.Localize("forms-formGlobalMap-mapLayer-mineMapLayer-mineDescriptionControl-ArtifactSupply", string.Format("[b]{0}[-]", Localization.Get(toLocalize))));
				return;
			}
			string text = string.Empty;
			// Each other mine kind listed here maps to its own supply text key.
			switch (mineKindId)
			{
			case MineKindId.Uranium:
				text = "forms-formGlobalMap-mapLayer-mineMapLayer-mineDescriptionControl-UranSupply";
				break;
			case MineKindId.Titanite:
				text = "forms-formGlobalMap-mapLayer-mineMapLayer-mineDescriptionControl-TitanSupply";
				break;
			case MineKindId.Money:
				text = "forms-formGlobalMap-mapLayer-mineMapLayer-mineDescriptionControl-MoneySupply";
				break;
			case MineKindId.GoldMoney:
				text = "forms-formGlobalMap-mapLayer-mineMapLayer-mineDescriptionControl-GoldMoneySupply";
				break;
			case MineKindId.Biochips:
				text = "forms-formGlobalMap-mapLayer-mineMapLayer-mineDescriptionControl-BiochipSupply";
				break;
			}
			this.SupplyHeader.Set(Localization.Get(text));
		}

		/// <summary>
		/// The order is checked against the negated location id. SendTroops runs only when the
		/// check reports success.
		/// </summary>
		private void TrySendTroops(TroopsOrderId orderId)
		{
			using (UserReadContext userReadContext = AppModel.ReadUser())
			{
				AppViewModel.UserInteractions.CheckAction(userReadContext, MapObjectTypeId.UserOrLocation, -this.Note.Id, orderId, delegate(bool result)
				{
					if (!result)
					{
						return;
					}
					this.SendTroops(orderId);
				}, null);
			}
		}

		private void SendTroops(TroopsOrderId orderId)
		{
			this.ClosePopup();
			// Closes the popup first, then opens the send-troops form on the negated location id,
			// which follows the same sign rule as the check.
			SendTroopsForm.ForwardSending(-base.NoteId, orderId, null);
		}

		public void OnRaidButtonPressed()
		{
			this.TrySendTroops(TroopsOrderId.Occupation);
		}

		public void OnReinforceButtonPressed()
		{
			this.TrySendTroops(TroopsOrderId.Reinforcement);
		}

		public void OnReconButtonPressed()
		{
			this.TrySendTroops(TroopsOrderId.Intelligence);
		}

		/// <summary>
		/// Without a building of type id 138 in the user's sector, a notification linking to the
		/// command tab of the building shop is pushed and the popup stays open.
		/// </summary>
		public void OnRadarButtonPressed()
		{
			using (UserReadContext userReadContext = AppModel.ReadUser())
			{
				if (!userReadContext.Sector.HasAnyBuilding(new int[] { 138 }))
				{
					AppModel.Notifications.Push("forms-formGlobalMap-mapLayer-mineMapLayer-mineButtonBur-radarText", NotificationGroupId.BattleActions, NotificationTransitionType.BuildingShopFormCommandTab);
					return;
				}
			}
			this.ClosePopup();
			// The radar form is not reopened if it is already the current form; the popup still
			// closes.
			if (AppViewModel.Forms.CurrentForm == null || AppViewModel.Forms.CurrentForm.Type != FormType.RadarForm)
			{
				AppViewModel.Forms.Open(FormType.RadarForm, new RadarContext.State
				{
					TabToOpen = RadarContext.Tab.RadarMines
				});
			}
		}

		public void OnSendMissileStrikeButtonPressed()
		{
			TrySendTroops(TroopsOrderId.MissileStrike1);
		}

		/// <summary>
		/// Works only when the user's own Locations contain this mine's id. A successful command
		/// marks the context dirty so that capacity and status refresh.
		/// </summary>
		public void CollectMineResources()
		{
			using (UserReadContext userReadContext = AppModel.ReadUser())
			{
				Location location = userReadContext.Locations[base.Note.Id];
				if (location != null)
				{
					new CollectMineResourcesCmd(location).IfOk(delegate
					{
						MarkAsDirty();
					}).Execute();
				}
			}
		}

		public void ClosePopup()
		{
			this.Close(true);
		}
	}

	/// <summary>
	/// Shared base for the menus that show a single note, where the note is the popup state itself.
	/// </summary>
	public class GlobalMapMenuContext<TNote> : PopupContextRefreshable<TNote> where TNote : class, INote
	{
		public bool NoteChanged { get; private set; }

		protected TNote Note;

		/// <summary>
		/// Returns -1 when no note is set.
		/// </summary>
		public long NoteId
		{
			get
			{
				if (this.Note == null)
				{
					return -1L;
				}
				return this.Note.Id;
			}
		}

		/// <summary>
		/// Passes the popup state into Set(TNote), so a state change goes through the same change
		/// detection.
		/// </summary>
		protected sealed override void Set()
		{
			this.Set(base.CurrentState);
		}

		public virtual void Set(TNote value)
		{
			// The class constraint makes this a reference comparison. The same instance does
			// nothing, while a new instance with the same Id still counts as a change.
			if (this.Note == value)
			{
				return;
			}
			this.NoteChanged = true;
			this.Note = value;
			base.MarkAsDirtyAndResubscribe();
		}

		/// <summary>
		/// Clears the change flag. Subclasses must call base.Refresh last, after they have read
		/// NoteChanged.
		/// </summary>
		protected override void Refresh(UserReadContext user)
		{
			if (this.NoteChanged)
			{
				this.NoteChanged = false;
			}
		}
	}

	/// <summary>
	/// Menu for a raid location showing its type name, kind and level, with the matching raid
	/// button.
	/// </summary>
	public class GlobalMapRaidLocationMenuContext : GlobalMapMenuContext<RaidLocation>
	{
		public readonly StringProperty Title = new StringProperty();
		public readonly StringProperty RaidButtonName = new StringProperty();
		public readonly IntProperty Level = new IntProperty();
		public readonly IntProperty KindId = new IntProperty();

		protected override void Refresh(UserReadContext user)
		{
			RaidLocationKindId kindId = base.Note.KindId;
			this.Title.Set((string)base.Note.Type.Name);
			this.KindId.Set((int)kindId);
			this.Level.Set(base.Note.Level);
			// Attack locations label the button as attack, and every other kind as defend.
			this.RaidButtonName.Set(Localization.Get((kindId == RaidLocationKindId.Attack) ? "forms-RaidUnitsControl_attack" : "forms-RaidUnitsControl_defend"));
			base.Refresh(user);
		}

		public void OnRaidButtonPressed()
		{
			ClosePopup();
			// A KindId value of 0 sends an attack order to the raid location; any other value
			// sends a defence order.
			SendTroopsForm.ToRaidLocation(base.Note.Id, (this.KindId.Value == 0) ? TroopsOrderId.ToRaidLocationAttack : TroopsOrderId.ToRaidLocationDefence);
		}

		/// <summary>
		/// Needs the same building id 138 as the mine menu. Unlike that menu, it opens the radar on
		/// the locations tab even if the radar is already the current form.
		/// </summary>
		public void OnRadarButtonPressed()
		{
			using (UserReadContext userReadContext = AppModel.ReadUser())
			{
				if (!userReadContext.Sector.HasAnyBuilding(new int[] { 138 }))
				{
					AppModel.Notifications.Push("forms-formGlobalMap-mapLayer-mineMapLayer-mineButtonBur-radarText", NotificationGroupId.BattleActions, NotificationTransitionType.BuildingShopFormCommandTab);
					return;
				}
			}
			ClosePopup();
			AppViewModel.Forms.Open(FormType.RadarForm, new RadarContext.State
			{
				TabToOpen = RadarContext.Tab.RadarLocations
			});
		}

		public void ClosePopup()
		{
			this.Close(true);
		}
	}

	/// <summary>
	/// Menu for another player's sector: avatar, coordinates, bookmark, aggressive actions,
	/// alliance invitation or resource sending, and mail.
	/// </summary>
	public class GlobalMapSectorMenuContext : GlobalMapMenuContext<UserNote>
	{
		public readonly UserNoteContext User = new UserNoteContext();
		public readonly CoordinatesContext Coordinates = new CoordinatesContext();
		public readonly StringProperty RobberiesAvailable = new StringProperty();
		public readonly BoolProperty IviteToAlliance = new BoolProperty();
		public readonly BoolProperty EnableInvitationButton = new BoolProperty();
		public readonly BoolProperty Sendresources = new BoolProperty();
		public readonly BookmarkButtonContext BookmarkButton = new BookmarkButtonContext();

		public readonly StringProperty VisitSectorButton = new StringProperty();

		public readonly StringProperty MissileStrikesAvailable = new StringProperty();
		public readonly BoolProperty IsMissileStrikeEnable = new BoolProperty();

		public GlobalMapSectorMenuContext()
		{
			// Opening alliance info from the avatar's emblem also closes this popup.
			this.User.AvatarContext.AllianceEmblem.AllianceInfoOpening += this.ClosePopup;

			this.VisitSectorButton.Set(Localizer.Instance.Localize("forms-formGlobalMap-mapLayer-sectorMapLayer-sectorDescriptionControl-enterSector"));
		}
		protected override bool NullableState
		{
			get
			{
				return false;
			}
		}

		protected override void Subscribe(UserReadContext user)
		{
			this.Subscriber.EnableOnNormalized(user);
		}

		protected override void RefreshOnNormalized(UserReadContext user)
		{
			this.RobberiesAvailable.Set(user.Interactions.GetAggressiveActionsCount(ActionType.Robbery));
			MissileStrikesAvailable.Set(user.Interactions.GetAggressiveActionsCount(ActionType.MissileStrike));
		}

		protected override void Refresh(UserReadContext user)
		{
			// User, coordinates and bookmark are rebuilt only when the note has changed. Counts
			// and flags refresh every time.
			if (this.NoteChanged)
			{
				this.User.Set(base.Note);
				this.Coordinates.Set(base.Note);
				this.BookmarkButton.Set(base.Note.Id, null);
			}
			this.RobberiesAvailable.Set(user.Interactions.GetAggressiveActionsCount(ActionType.Robbery));
			MissileStrikesAvailable.Set(user.Interactions.GetAggressiveActionsCount(ActionType.MissileStrike));
			IsMissileStrikeEnable.Set(AppModel.Settings.Features.IsMissilesEnabled);
			// True only when both sides belong to an alliance and the ids match.
			bool isSameAlliance = base.Note.AllianceId.HasValue && user.Alliance.HasAlliance && user.Alliance.Id == base.Note.AllianceId.Value;
			if (user.Alliance.HasAlliance)
			{
				// The alliance's own required member level takes priority, and the static minimum
				// is used when it is null.
				int requiredLevel = user.Alliance.Membership.RequiredMemberLevel ?? StaticData.Current.AllianceData.MinimumMemberLevel;
				// Inviting requires the user to be a Leader or Deputy, the target's level to be at
				// least the required level, and no pending invitation to this target.
				this.EnableInvitationButton.Set(user.Alliance.HasAlliance && user.Alliance.UserRankId.HasValue && (user.Alliance.UserRankId.Value == AllianceMemberRankId.Leader || user.Alliance.UserRankId.Value == AllianceMemberRankId.Deputy) && base.Note.Level >= requiredLevel && user.Alliance.Membership.Invitations.All((AllianceInvitation i) => i.UserId != base.Note.Id));
				this.Sendresources.Set(isSameAlliance);
			}
			// IviteToAlliance is always the inverse of Sendresources. Without an alliance,
			// Sendresources is not set here and keeps its earlier value.
			this.IviteToAlliance.Set(!this.Sendresources.Value);
			base.Refresh(user);
		}

		private void TrySendTroops(TroopsOrderId orderId)
		{
			using (UserReadContext userReadContext = AppModel.ReadUser())
			{
				// Unlike locations, player targets are passed with their positive user id.
				AppViewModel.UserInteractions.CheckAction(userReadContext, MapObjectTypeId.UserOrLocation, this.Note.Id, orderId, delegate(bool result)
				{
					if (!result)
					{
						return;
					}
					this.SendTroops(orderId);
				}, null);
			}
		}

		private void SendTroops(TroopsOrderId orderId)
		{
			this.ClosePopup();
			SendTroopsForm.ForwardSending(this.User.UserId, orderId, null);
		}

		/// <summary>
		/// Only an Ok result sends a robbery. That path goes straight to SendTroops without the
		/// CheckAction validation.
		/// </summary>
		public void OpenDialog(string message, DialogResult dialogResult = DialogResult.Ok | DialogResult.Cancel)
		{
			AppViewModel.Dialogs.OpenMessageBox(message, dialogResult, true, delegate(DialogResult result)
			{
				if (result != DialogResult.Ok)
				{
					return;
				}
				this.SendTroops(TroopsOrderId.Robbery);
			}, null, true);
		}

		/// <summary>
		/// Closes this popup, then opens the mail dialog with the shown player.
		/// </summary>
		public void OnOpenDialogClick()
		{
			this.ClosePopup();
			AppViewModel.Forms.Open(FormType.MailDialogForm, new MailDialogFormContext.State
			{
				DialogUserId = this.User.UserId
			});
		}
		public void OnRobbery()
		{
			this.TrySendTroops(TroopsOrderId.Robbery);
		}

		public void OnIntelligence()
		{
			this.TrySendTroops(TroopsOrderId.Intelligence);
		}

		public void OnInvade()
		{
			this.TrySendTroops(TroopsOrderId.Occupation);
		}

		public void OnReinforcement()
		{
			this.TrySendTroops(TroopsOrderId.Reinforcement);
		}

		public void OnSendMissileStrikeClick()
		{
			TrySendTroops(TroopsOrderId.MissileStrike1);
		}

		public void ClosePopup()
		{
			this.Close(true);
		}
	}
}
