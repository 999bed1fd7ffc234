/*
 * Map view model for a player's sector, backed by a UserNote. On each refresh it reloads the note
 * and resolves an optional occupant from the shared UserNotes store. It then feeds the owner and
 * the occupant into child MapUserNoteContext objects and sets the skin, occupant colour, shield
 * and dome flags, favourite note icon and a fire effect prefab. Subscriptions cover favourite list
 * changes, this sector's note changes and, for the player's own sector, experience and skin
 * changes. When an occupant's note is not yet loaded, it requests that note and retries once the
 * note is added.
 */
namespace Assets.ViewModel.Base.Controls.MainScene.Map
{
	using System;
	using Assets.Model.Base.Gameplay.Users.Notes;
	using Assets.Model.Base;
	using Assets.Model.Base.Gameplay.Users.Data;
	using Assets.Model.Base.Gameplay.Misc;
	using Assets.Model.Base.Common.Misc;
	using Assets.Model.Base.Gameplay;
	using Assets.Model.Base.Gameplay.Static;
	using Assets.ViewModel.Base.Common.Contextes.Core;
	
	public class GlobalMapSectorContext : global::Assets.ViewModel.Base.Controls.MainScene.Map.GlobalMapItemContext<UserNote>
	{
		/// <summary>
		/// Prefab used for an occupied sector or a recent robbery.
		/// </summary>
		private const string FirePath = "Prefabs/Forms/GlobalMap/OccupiedSectorAnimation";
		
		/// <summary>
		/// Prefab used for a recent missile strike.
		/// </summary>
		private const string RocketAttackedFirePath = "Prefabs/Forms/GlobalMap/RocketAttackedFire";
		
		/// <summary>
		/// Built once in the constructor, so every Subscribe passes the same delegate instead of
		/// allocating a new closure.
		/// </summary>
		private readonly Func<long, bool> _isThisUserNoteDelegate;
		
		public readonly StringProperty SkinIcon = new StringProperty();
		
		public readonly MapUserNoteContext User = new MapUserNoteContext();
		
		public readonly MapUserNoteContext OccupantUser = new MapUserNoteContext();
		
		public readonly IntProperty NotesTypeId = new IntProperty();
		
		public readonly BoolProperty ShowOccupant = new BoolProperty(false);
		
		public readonly BoolProperty ShowNotesIcon = new BoolProperty();
		
		public readonly BoolProperty ShowNoviceDome = new BoolProperty();
		
		public readonly BoolProperty ShowPeaceShield = new BoolProperty();
		
		public readonly BoolProperty FireEnabled = new BoolProperty();
		
		public readonly BoolProperty ThisUser = new BoolProperty();
		
		public readonly BoolProperty ThisUserOccupant = new BoolProperty();
		
		public readonly BoolProperty HasVIP = new BoolProperty();
		
		public readonly IntProperty VIPLevel = new IntProperty();
		
		public readonly IntProperty ColorIndexOccupant = new IntProperty();
		
		public readonly StringProperty FirePrefab = new StringProperty();
		
		private bool IsMe
		{
			get
			{
				// False when no note is set.
				return this.Note != null && this.Note.Id == AppModel.UserId;
			}
		}
		
		public GlobalMapSectorContext()
		{
			this._isThisUserNoteDelegate = new Func<long, bool>(this.IsThisUserNote);
		}
		
		protected override bool CheckEquals(UserNote value)
		{
			// Any change in level, skin, robbery or strike time, alliance, rank or sector name
			// counts as a new note, so visuals such as the fire effect update.
			return base.CheckEquals(value) && this.Note.Level == value.Level && this.Note.SectorSkinId == value.SectorSkinId && this.Note.LastSectorRobberyDate == value.LastSectorRobberyDate && this.Note.LastSectorMissileStrikeDate == value.LastSectorMissileStrikeDate && this.Note.AllianceId == value.AllianceId && this.Note.AllianceRankId == value.AllianceRankId && this.Note.SectorName == value.SectorName;
		}
		
		protected override void OnNewStateSet()
		{
			this.ThisUser.Set(this.IsMe);
			// The two flags on the owner child are switched off before the note is handed over.
			this.User.ResubscribeOnNoteSet.Set(false);
			this.User.SetPositionParams.Set(false);
			this.User.Set(this.Note);
		}
		
		protected override void Subscribe(UserReadContext user)
		{
			base.Subscriber.EnableNoAlloc(user.KnownUsers.OnFavoriteUsersChanged);
			base.Subscriber.Enable<long>(AppModel.UserNotes.NoteChanged, this._isThisUserNoteDelegate);
			
			// An occupant whose note is not loaded yet gets a one-off listener for its arrival
			// plus a delayed request, so the sector refreshes once the note appears.
			if (this.Note.OccupantUserId.HasValue && AppModel.UserNotes.Contains(this.Note.OccupantUserId.Value) == false)
			{
				base.Subscriber.Enable<long>(AppModel.UserNotes.NoteAdded, (long id) => this.Note.OccupantUserId == id);
				AppModel.UserNotes.DelayedRequest(this.Note.OccupantUserId.Value);
			}
			
			if (this.IsMe == false)
			{
				return;
			}
			
			// The player's own sector also shows live experience and skin, so it listens for
			// changes to them.
			base.Subscriber.Enable(user.Experience.OnChanged);
			base.Subscriber.Enable(user.Sector.OnSkinChanged);
		}
		
		protected override void OnRefresh(UserReadContext user)
		{
			UserNote occupantUser = null;
			UserNote prevNote = this.Note;
			// Reloads by id so the refresh uses the store's current data; prevNote keeps the old
			// occupant id for comparison.
			this.Note = AppModel.UserNotes[this.Note.Id];
			
			if (this.Note.OccupantUserId.HasValue)
			{
				occupantUser = AppModel.UserNotes[this.Note.OccupantUserId.Value];
				
				// The occupant changed but its note is not loaded, so Subscribe runs again to
				// request it, and the refresh stops with every property unchanged.
				if (prevNote.OccupantUserId != this.Note.OccupantUserId && occupantUser == null)
				{
					this.MarkAsDirtyAndResubscribe();
					return;
				}
			}
			
			// The occupant is shown only when its note is loaded.
			this.ShowOccupant.Set(occupantUser != null);
			
			this.OccupantUser.ResubscribeOnNoteSet.Set(false);
			this.OccupantUser.SetPositionParams.Set(false);
			this.OccupantUser.Set(occupantUser);
			
			this.User.Set(this.NoteId);
			
			this.ThisUserOccupant.Set(occupantUser != null && occupantUser.Id == AppModel.UserId);
			
			// Sectors have no depth, so z is 0, and the original position equals the current one.
			this.Position.Set(new MapPosStruct(this.Note.MapPos, 0));
			this.OriginalPosition.Set(new MapPosStruct(this.Note.MapPos, 0));
			
			// The player's own skin comes from the live user context, which may be newer than the
			// note; others use the note.
			this.SkinIcon.Set(this.IsMe ? StaticData.Current.GetSectorSkin(user) : StaticData.Current.GetSectorSkin(this.Note));
			
			if (this.ShowOccupant && occupantUser != null)
			{
				// Colour index: 0 for new, demo or unknown users, 1 for helper or friend, 2 for
				// enemy or foe, and 4 for ally.
				switch (AppModel.UserNotes.GetUserNoteStatus(occupantUser, user))
				{
					case UserNote.UserNoteStatus.NewUser:
						this.ColorIndexOccupant.Set(0);
						break;
					case UserNote.UserNoteStatus.Ally:
						this.ColorIndexOccupant.Set(4);
						break;
					case UserNote.UserNoteStatus.Helper:
					case UserNote.UserNoteStatus.Friend:
						this.ColorIndexOccupant.Set(1);
						break;
					case UserNote.UserNoteStatus.Enemy:
					case UserNote.UserNoteStatus.Foe:
						this.ColorIndexOccupant.Set(2);
							break;
					case UserNote.UserNoteStatus.DemoUser:
						this.ColorIndexOccupant.Set(0);
						break;
					default:
						this.ColorIndexOccupant.Set(0);
						break;
				}
				
				if (occupantUser.AllianceId.HasValue)
				{
					Assets.Model.Base.Gameplay.Alliances.Notes.AllianceNote allianceNote = AppModel.AllianceNotes[occupantUser.AllianceId.Value];
					
					// An occupant who owns a king alliance is given index 5, overriding the status
					// colour.
					if (allianceNote != null && allianceNote.IsKing && allianceNote.OwnerUserId == occupantUser.Id)
					{
						this.ColorIndexOccupant.Set(5);
					}
				}
			}
			
			// UpdateFire must follow the ShowOccupant update, because it reads that flag.
			this.RefreshNoticeButton(user);
			this.UpdateFire();
		}
		
		private void UpdateFire()
		{
			// Checked in order: a strike under peace shield is ignored, a strike at most 30
			// minutes old shows the rocket fire, an occupied sector shows the fire, and a robbery
			// at most 10 minutes old shows the fire. For example, a strike 20 minutes ago gives
			// the rocket fire, while one 40 minutes ago on an occupied sector gives the occupation
			// fire.
			if (this.Note.LastSectorMissileStrikeDate.HasValue && AppModel.UserNotes.IsUnderPeaceShield(this.Note) == false)
			{
				TimeSpan? timeSpan = (this.Note.LastSectorMissileStrikeDate != null) ? new TimeSpan?(AppModel.ServerTime.UtcNow - this.Note.LastSectorMissileStrikeDate.Value) : null;
				
				if (timeSpan.Value.TotalMinutes <= 30.0)
				{
					this.FirePrefab.Set(GlobalMapSectorContext.RocketAttackedFirePath);
					return;
				}
			}
			
			if (this.ShowOccupant == true)
			{
				this.FirePrefab.Set(GlobalMapSectorContext.FirePath);
				return;
			}
			
			if (this.Note.LastSectorRobberyDate.HasValue)
			{
				TimeSpan? timeSpan2 = (this.Note.LastSectorRobberyDate != null) ? new TimeSpan?(AppModel.ServerTime.UtcNow - this.Note.LastSectorRobberyDate.Value) : null;
				
				if (timeSpan2.Value.TotalMinutes <= 10.0)
				{
					this.FirePrefab.Set(GlobalMapSectorContext.FirePath);
					return;
				}
			}
			
			// No condition matched, so the effect is cleared with an empty path.
			this.FirePrefab.Set(string.Empty);
		}

		private void RefreshNoticeButton(UserReadContext user)
		{
			FavoriteUser favoriteUser = user.KnownUsers.GetFavoriteUser(this.User.UserId);
			
			// The dome and shield flags are refreshed even when the user is not a favourite.
			this.ShowNoviceDome.Set(AppModel.UserNotes.IsUserUnderNoviceProtection(this.Note));
			this.ShowPeaceShield.Set(AppModel.UserNotes.IsUnderPeaceShield(this.Note));
			
			if (favoriteUser != null)
			{
				this.SetNoteButton(favoriteUser.TypeId);
			}
			else
			{
				// A user who is not in the favourites list shows no note icon.
				this.ShowNotesIcon.Set(false);
			}
		}
		
		public override void OpenMenu()
		{
			if (this.IsMe)
			{
				// The player's own sector opens the sector scene after ResidentUserContext is
				// cleared; other sectors open the menu popup.
				AppModel.ResidentUserContext = null;
				AppViewModel.SceneManager.OpenSector(true);
				return;
			}
			
			AppViewModel.Popups.Open(global::Assets.ViewModel.Base.PopupType.GlobalMapSectorMenuPopup, this.Note);
		}
		
		public override void OpenOccupantMenu()
		{
			// Does nothing when the store gives no occupant for this sector.
			UserNote note = AppModel.UserNotes.GetOccupantOfUser(this.Note);
			
			if (note != null)
			{
				AppViewModel.Popups.Open(global::Assets.ViewModel.Base.PopupType.GlobalMapSectorMenuPopup, note);
			}
		}

		protected void SetNoteButton(FavoriteUserTypeId typeId)
		{
			int id = UsersHelper.GetFavoriteUserIconTypeId(typeId);
			// An icon id of -1 means this favourite type has no icon; NotesTypeId then keeps its
			// old value while hidden.
			this.ShowNotesIcon.Set(id != -1);
			
			if (id != -1)
			{
				this.NotesTypeId.Set(id);
			}
		}
		
		protected void RemoveNote()
		{
			this.ShowNotesIcon.Set(false);
		}
		
		public void OnOpenNotes()
		{
		}
		
		private bool IsThisUserNote(long id)
		{
			return this.NoteId == id;
		}
	}
}
