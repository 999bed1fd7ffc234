/*
 * Shows one player's avatar picture, name, level and alliance badge, and turns clicks on it into
 * opening that player's sector menu or visiting their sector. Set stores the user and alliance
 * ids, then asks the base context to mark itself dirty and resubscribe. Subscribe listens for the
 * note of the stored alliance, and Refresh fills the badge from the cached alliance note or
 * requests it. The fixed presets write the avatar fields directly.
 */
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Alliances.Notes;
using Assets.Model.Base.Gameplay.Users.Commands;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.Embassy.Emblem;

namespace Assets.ViewModel.Base.Controls
{
	public class AvatarContext : RefreshableContext
	{
		public readonly IntProperty CurrentLevel = new IntProperty();
		public readonly StringProperty AvatarIndex = new StringProperty();
		public readonly AllianceEmblemContext AllianceEmblem = new AllianceEmblemContext();
		public readonly BoolProperty HasAnAlliance = new BoolProperty();
		public readonly StringProperty UserName = new StringProperty();
		public readonly BoolProperty IsKing = new BoolProperty();
		public bool GoToSectorEnabled = true;

		/// <summary>
		/// -1 means no player, and the click handlers return early on it; for the alliance id, any
		/// negative value means no alliance.
		/// </summary>
		private long _userId = -1;
		private long _allianceId = -1;

		public AvatarContext()
		{
		}

		protected override void Subscribe(UserReadContext user)
		{
			// Without an alliance nothing is subscribed; the filter reacts only to the note for
			// this alliance.
			if (_allianceId >= 0)
				Subscriber.Enable<long>(AppModel.AllianceNotes.NoteAdded, (id) =>
				{
					return _allianceId == id;
				});
		}

		protected override void Refresh(UserReadContext user)
		{
			SetAllianceNote();
		}

		public void Set(UserNote userNote)
		{
			if (userNote != null)
				SetUserNote(userNote);

			// Runs even for a null note, in which case the previously stored ids are left in
			// place.
			MarkAsDirtyAndResubscribe();
		}

		public void SetMorgana()
		{
			AvatarIndex.Set("morgana");
			CurrentLevel.Set(0);
			HasAnAlliance.Set(false);

			_userId = -1;
		}

		public void SetLapidus()
		{
			AvatarIndex.Set("lapidus");
			CurrentLevel.Set(124);
			HasAnAlliance.Set(false);
		}

		public void SetShadow()
		{
			AvatarIndex.Set("incognito");
			CurrentLevel.Set(0);
			HasAnAlliance.Set(false);

			_userId = -1;
			_allianceId = -1;
		}

		private void SetUserNote(UserNote userNote)
		{
			_userId = userNote.Id;
			_allianceId = userNote.AllianceId ?? -1;

			UserName.Set(userNote.UserName);

			// Demo users keep their name and ids but show the fixed lapidus avatar and level.
			if (userNote.IsDemoUser)
			{
				SetLapidus();
				return;
			}

			string sectorAvatar = userNote.SectorAvatar;
			int level = userNote.Level;

			// Example: a null avatar gives "1", "[morgana]" gives "morgana", and any other string
			// passes through unchanged.
			string avatar_final =
					(sectorAvatar == null) ? "1" :
					(sectorAvatar == "[lapidus]") ? "lapidus" :
					(sectorAvatar == "[morgana]") ? "morgana" :
					sectorAvatar;

			AvatarIndex.Set(avatar_final);
			CurrentLevel.Set(level);
		}

		private void SetAllianceNote()
		{
			AllianceNote allianceNote;
			// Clearing when the note is missing stops a previous alliance's badge from staying on
			// screen.
			if (_allianceId < 0 || !AppModel.AllianceNotes.TryGetNoteOrRequest(_allianceId, out allianceNote))
			{
				SetEmptyAllianceNote();
				return;
			}

			HasAnAlliance.Set(true);
			AllianceEmblem.Set(allianceNote);
			IsKing.Set(allianceNote.IsKing);
		}

		private void SetEmptyAllianceNote()
		{
			HasAnAlliance.Set(false);
			AllianceEmblem.Clear();
			IsKing.Set(false);
		}

		public void OnAvatarClick()
		{
			if (_userId == -1)
				return;

			var userNote = AppModel.UserNotes[_userId];

			if (!GoToSectorEnabled || !AppModel.IsActive || userNote == null || userNote.MapPos == null)
				return;

			if (_userId == AppModel.UserId)
				return;

			AppViewModel.Popups.Open(PopupType.GlobalMapSectorMenuPopup, userNote);
		}

		public void OnVisitSectorClick()
		{
			if (_userId == -1)
				return;

			var userNote = AppModel.UserNotes[_userId];

			if (!GoToSectorEnabled || !AppModel.IsActive || userNote == null || userNote.MapPos == null)
				return;

			if (_userId == AppModel.UserId)
				return;

			// The close and reload steps run inside IfOk, so they are tied to the command's
			// result.
			new UserVisitCmd(_userId).IfOk(cmd =>
			{
				AppViewModel.Popups.CloseAllPopups();
				AppViewModel.Forms.Close();
				AppViewModel.SceneManager.ReloadSector();
			}).Execute();
		}
	}
}
