/*
 * Fills the global-map menu for an emitter location from its note, working out the occupying
 * alliance, its name, whether it is the user's own alliance and a colour index. The base Refresh
 * runs last.
 */
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Alliances.Notes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls.MainScene.Map;
using Assets.ViewModel.Base.Forms.Emitters;

namespace Assets.ViewModel.Base.Forms.GlobalMapMenu
{
	public class GlobalMapEmitterMenuContext : GlobalMapTowersMenuContext
	{
		/// <summary>
		/// The member values line up with the ColorIndex values: Ally is 1 and Enemy is 2.
		/// </summary>
		private enum OwnerColor
		{
			Neutral,
			Ally,
			Enemy
		}

		public readonly GlobalMapTowerLocationContext Location = new GlobalMapTowerLocationContext();

		public readonly BoolProperty OwnerIsMe = new BoolProperty(false);

		public readonly IntProperty ColorIndex = new IntProperty();

		protected override void Refresh(UserReadContext user)
		{
			if (NoteChanged)
			{
				// The location is rebuilt only when the note itself changed, not on every refresh.
				Location.Set(Note);
			}
			AllianceNote allianceNote = null;
			OwnerIsMe.Set(false);
			if (Note.OccupantAllianceId.HasValue)
			{
				allianceNote = AppModel.AllianceNotes[Note.OccupantAllianceId.Value];
				KingData.Set(allianceNote);
				if (user.Alliance != null)
				{
					// Both ids must have values and be equal. Example: occupant 7 and user
					// alliance 7 set OwnerIsMe, while a user without an alliance id never matches.
					OwnerIsMe.Set(Note.OccupantAllianceId.GetValueOrDefault() == user.Alliance.UserAllianceId.GetValueOrDefault() && Note.OccupantAllianceId.HasValue == user.Alliance.UserAllianceId.HasValue);
				}
			}
			// Only 1 or 2 is set here, so an unoccupied location also gets 2.
			ColorIndex.Set(OwnerIsMe ? 1 : 2);
			IntProperty hasOwner = HasOwner;
			int value;
			// HasOwner becomes 1 only when an alliance note exists and has a name. Otherwise it is
			// 0, even when an occupant id is present.
			if (allianceNote != null && allianceNote.Name != null)
			{
				value = 1;
			}
			else
			{
				value = 0;
			}
			hasOwner.Set(value);
			// This reads allianceNote.Name only when HasOwner is 1, which guarantees the note is
			// non-null. Otherwise a localized fallback name is shown.
			OwnerName.Set((HasOwner.Value == 1) ? allianceNote.Name : Localizer.Instance.Localize("forms-formLegend_morgana"));
			base.Refresh(user);
		}

		public override void OpenTower()
		{
			EmitterInfoContext.State state = new EmitterInfoContext.State();
			state.LocationId = Note.Id;
			// NeedToGoBack is set to true in the state passed to EmitterInfoForm, along with this
			// location's id.
			state.NeedToGoBack = true;
			AppViewModel.Forms.Open(FormType.EmitterInfoForm, state);
		}
	}
}
