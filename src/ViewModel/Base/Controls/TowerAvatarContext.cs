/*
 * Shows the avatar, level and alliance emblem of a tower or wonder map location, and opens that
 * location's menu popup when the avatar is clicked. Set stores the note and fills the properties,
 * with the emblem arriving later through an alliance note request. OnAvatarClick uses the stored
 * note.
 */
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Alliances.Notes;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.Embassy.Emblem;

namespace Assets.ViewModel.Base.Controls
{
	public class TowerAvatarContext : SimpleContext
	{
		private LocationNote _locationNote;

		public readonly IntProperty CurrentLevel = new IntProperty();
		public readonly StringProperty AvatarName = new StringProperty();
		public readonly AllianceEmblemContext AllianceEmblem = new AllianceEmblemContext();
		public readonly BoolProperty HasAnAlliance = new BoolProperty(false);

		public void Set(LocationNote locationNote)
		{
            // Null notes and locations that are neither tower nor wonder are ignored, leaving the
            // previous display in place.
            if (locationNote == null || (!locationNote.IsTower && !locationNote.IsWonder))
                return;
            _locationNote = locationNote;
            AvatarName.Set(locationNote.Icon);
		    HasAnAlliance.Set(locationNote.OccupantAllianceId != null);
            // The emblem is filled in SetAllianceInfo when the requested alliance note arrives.
            // Without an alliance the emblem is not touched.
            if (locationNote.OccupantAllianceId != null)
                AppModel.AllianceNotes.Request(locationNote.OccupantAllianceId.Value, SetAllianceInfo);
		    // Wonders show level 0, and only towers read TowerInfo.
		    CurrentLevel.Set(locationNote.IsTower ? locationNote.TowerInfo.Level : 0);
		}

		private void SetAllianceInfo(AllianceNote note)
		{
			AllianceEmblem.Set(note);
		}

		public void OnAvatarClick()
		{
			// Does nothing before a valid Set or when the location has no map position.
			if (_locationNote != null && _locationNote.MapPos != null)
			{
				if (_locationNote.IsWonder)
				{
					AppViewModel.Popups.Open(PopupType.GlobalMapWonderMenuPopup, _locationNote);
				}
				else
				{
					AppViewModel.Popups.Open(PopupType.GlobalMapEmitterMenuPopup, _locationNote);
				}
			}
		}
	}
}
