/*
 * Keeps client-side notes about other players and decides how the current user may treat each of
 * them. Notes are kept in the inherited Notes dictionary, and every access is locked on it.
 * Missing notes are fetched with UserGetNotesCmd, and the Update overloads change cached notes
 * through the base Update callback. Status lookups read the current user context and alliance
 * notes, check relations in a fixed order of priority, and feed CanAttackThisUser and
 * CanRobThisUser.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Gameplay.Alliances.Notes;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Misc;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Users.Notes {
	public class UserNoteManager : NoteManager<UserNote> {
		public void Load(List<long> unknownIds) {
			new UserGetNotesCmd(unknownIds).Execute();
		}

		public UserNote GetBySocialId(string socialId) {
			if (string.IsNullOrEmpty(socialId)) {
				return null;
			}
			return Get().FirstOrDefault(note => socialId.Equals(note.SocialId));
		}

		public void Update(long id, string sectorName, string sectorAvatar) {
			// Only the two sector fields change; every other note field keeps its cached value.
			Update(id, note => {
				note.SectorName = sectorName;
				note.SectorAvatar = sectorAvatar;
			});
		}

		public void Update(UserReadContext user, UserGameData gameData) {
			Update(user.Id, note => note.Update(gameData));
			// The sector event is queued after the note changes, so handlers see the new data.
			user.Sector.OnUserInfoChanged.Enqueue();
		}

		public void UpdateUserName(long id, string userName) {
			Update(id, note => note.UserName = userName);
		}

		public void UpdateLevel(long id, int level) {
			Update(id, note => note.Level = level);
		}

		public void UpdateRobberyDate(long id, DateTime time) {
			Update(id, note => note.LastSectorRobberyDate = time);
		}

		public void UpdateOccupation(long id, long? occupantId = null) {
			Update(id, note => note.OccupantUserId = occupantId);
		}

		public UserNote GetOccupantOfUser(UserNote note) {
			return note == null || !note.OccupantUserId.HasValue ? null : this[note.OccupantUserId.Value];
		}

		/// <summary>
		/// A null note is treated as not skilled rather than failing.
		/// </summary>
		public bool IsSkilledUser(UserNote note) {
			return note != null && IsSkilledUser(note.Level, note.RegistrationTime, AppModel.ServerTime.UtcNow);
		}

		/// <summary>
		/// Registration age counts calendar days, not elapsed hours: registering at 23:50 and
		/// checking at 00:10 the next day counts as 1 day.
		/// </summary>
		bool IsSkilledUser(int level, DateTime registrationTime, DateTime now) {
			return level >= StaticData.Current.SkilledUserLevel || (now.Date - registrationTime.Date).TotalDays >= StaticData.Current.SkilledUserDays;
		}

		public bool IsUserUnderNoviceProtection(UserNote userNote) {
			// The level test only applies when a skilled level is configured above zero; otherwise
			// only account age decides.
			bool isSkilledConfigured = StaticData.Current.SkilledUserLevel > 0;
			bool isLevelHigher = userNote.Level > StaticData.Current.NoviceUserLevel;
			bool isSkilledByLevel = isSkilledConfigured && isLevelHigher;
			// This uses elapsed days, not calendar dates: with SkilledUserDays 3, a user
			// registered 2.5 days ago is protected unless their level exceeds NoviceUserLevel.
			return (AppModel.ServerTime.UtcNow - userNote.RegistrationTime).TotalDays <= StaticData.Current.SkilledUserDays && !isSkilledByLevel;
		}

		public bool IsUnderPeaceShield(UserNote userNote) {
			// For the current user, the live item effects are checked instead of the cached note
			// flag.
			if (userNote.Id == AppModel.UserId) {
				using (var user = AppModel.ReadUserOrUseCurrent()) {
					return user.Items.HasEffect(Items.Data.ItemEffectTypeId.SectorShield);
				}
			}
			return userNote.IsSectorShieldActive;
		}

		public List<UserNote> GetByMapRect(MapRect rect) {
			var l = new List<UserNote>();
			lock (Notes) {
				foreach (UserNote n in Notes.Values) {
					MapPos p = n.MapPos;
					// Bounds are inclusive on all sides, and notes with no map position are
					// skipped.
					if (p != null && rect.X1 <= p.X && p.X <= rect.X2 && rect.Y1 <= p.Y && p.Y <= rect.Y2) {
						l.Add(n);
					}
				}
			}
			return l;
		}

		public UserNote.UserNoteStatus GetUserNoteStatus(long userNoteId) {
			UserNote userNote;
			// The lock covers only the lookup; the status is worked out after the lock is
			// released.
			lock (Notes) {
				if (!Notes.TryGetValue(userNoteId, out userNote)) {
					return UserNote.UserNoteStatus.UnknownUser;
				}
			}
			return GetUserNoteStatus(userNote);
		}

		public bool CanAttackThisUser(UserNote note, UserReadContext user = null) {
			return CanAttackThisUser(GetUserNoteStatus(note, user));   
		}

		public bool CanAttackThisUser(UserNote.UserNoteStatus status) {
			switch (status) {
				case UserNote.UserNoteStatus.Ally: {
					return false;
				}
				case UserNote.UserNoteStatus.DemoUser: {
					return false;
				}
				case UserNote.UserNoteStatus.EmbassyFriend: {
					return false;
				}
				case UserNote.UserNoteStatus.Enemy: {
					return true;
				}
				case UserNote.UserNoteStatus.Foe: {
					return true;
				}
				case UserNote.UserNoteStatus.Friend: {
					return true;
				}
				case UserNote.UserNoteStatus.Helper: {
					return true;
				}
				case UserNote.UserNoteStatus.NewUser: {
					// For a NewUser target, the result depends on whether the current user's own
					// note is under novice protection, not the target's.
					var originalUserNote = AppModel.UserNotes[AppModel.UserId];
					return AppModel.UserNotes.IsUserUnderNoviceProtection(originalUserNote);
				}
				case UserNote.UserNoteStatus.ThisUser: {
					return false;
				}
			}
			// UnknownUser and any other status not listed above allow an attack.
			return true;   
		}

		public bool CanRobThisUser(UserReadContext user, UserNote attackingUserNote) {
			// Both conditions must hold: the status must allow an attack, and the robbery counter
			// must be positive.
			return CanAttackThisUser(attackingUserNote, user) && user.Units.RobberyCounter > 0;
		}

		public UserNote.UserNoteStatus GetUserNoteStatus(UserNote note, UserReadContext user = null) {
			if (note == null) {
				return UserNote.UserNoteStatus.UnknownUser;
			}
			if (note.Id == AppModel.UserId) {
				return UserNote.UserNoteStatus.ThisUser;
			}
			// True when the caller passed no context; only then does the finally block dispose the
			// context read here.
			bool readUserProvided = user == null;
			AllianceNote allianceNote = note.AllianceId.HasValue ? AppModel.AllianceNotes[note.AllianceId.Value] : null;
			try {
				user = user ?? AppModel.ReadUserOrUseCurrent();
				// Checks run in priority order: a fellow alliance member is reported as Ally even
				// if also marked as an enemy.
				if (user.Alliance.UserAllianceId.HasValue && note.AllianceId.HasValue && user.Alliance.UserAllianceId.Value == note.AllianceId.Value) {
					return UserNote.UserNoteStatus.Ally;
				}
				if (user.KnownUsers.IsEnemy(note.Id)) {
					return UserNote.UserNoteStatus.Enemy;
				}
				if (AppModel.UserNotes.IsUserUnderNoviceProtection(note)) {
					return UserNote.UserNoteStatus.NewUser;
				}
				if (user.Clan.Members != null && user.Clan.GetById(note.Id) != null) {
					return UserNote.UserNoteStatus.EmbassyFriend;
				}
				if (user.KnownUsers.IsMate(note.Id)) {
					return UserNote.UserNoteStatus.Helper;
				}
				if (user.KnownUsers.IsClanEnemy(note.Id)) {
					return UserNote.UserNoteStatus.Foe;
				}
				if (user.KnownUsers.IsFriend(note.Id)) {
					return UserNote.UserNoteStatus.Friend;
				}
				// This reads as (alliance flag set) or public admin or demo user; a missing
				// alliance note only removes the first test.
				if (allianceNote != null && allianceNote.IsBraredex || note.IsPublicAdmin || note.IsDemoUser) {
					return UserNote.UserNoteStatus.DemoUser;
				}
				return UserNote.UserNoteStatus.UnknownUser;
			} finally {
				if (readUserProvided && user != null) {
					user.Dispose();
				}
			}
		}

		protected override void SendManagerAssociatedCmd(long id, Action<UserNote> okCallback, Action errorCallback) {
			// After the command succeeds, the callback receives the note read back through the
			// indexer.
			new UserGetNotesCmd(new List<long> { id }).IfOk(c => okCallback(this[id])).IfError(c => errorCallback()).Execute();
		}

		protected override void SendManagerAssociatedCmd(List<long> ids) {
			new UserGetNotesCmd(ids).Execute();
		}

		public void GetNoteThenDoAction(long userId, Action<UserNote> action) {
			if (!Contains(userId)) {
				new UserGetNotesCmd(new List<long> { userId }).IfOk(cmd => {
					// The note is checked again after the fetch; if it is still absent, the action
					// is silently skipped and no error path runs.
					if (!Contains(userId)) {
						return;
					}
					action(this[userId]);
				}).Execute();
				return;
			}
			action(this[userId]);
		}
	}
}
