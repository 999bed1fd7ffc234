namespace Assets.ViewModel.Base.Controls.MainScene.Map
{
	using Assets.Model.Base;
	using Assets.Model.Base.Common.Localization;
	using Assets.Model.Base.Gameplay;
	using Assets.Model.Base.Gameplay.Locations.Notes;
	
	/// <summary>
	/// A tower (emitter) marker on the global map: its view data, icon and the emblem of the
	/// alliance that holds it.
	/// </summary>
	public class GlobalMapTowerLocationContext : global::Assets.ViewModel.Base.Controls.MainScene.Map.GlobalMapBaseTowerLocationContext
	{
		protected override bool CheckEquals(LocationNote value)
		{
			// A new note with the same id takes effect only when the holder or the level changed.
			return base.CheckEquals(value) && this.Note.OccupantAllianceId == value.OccupantAllianceId && this.Note.TowerInfo.Level == value.TowerInfo.Level;
		}
		
		protected override void OnRefresh(UserReadContext user)
		{
			this.Position.Set(this.Note.MapPos, this.Note.ZPos);
			this.OriginalPosition.Set(this.Note.OriginalPos, this.Note.ZPos);
			
			var level = this.Note.TowerInfo != null ? this.Note.TowerInfo.Level : 0;
			var mapPos = string.Format("{0} {1}; {2} {3}", Localizer.Instance.Localize("forms-common-mapPosX"), this.Note.MapPos.X, Localizer.Instance.Localize("forms-common-mapPosY"), this.Note.MapPos.Y);
			this.MapPos.Set(mapPos);
			this.GlobalMapImageProperty.Set(this.Note.Icon);
			this.AllianceEmblemScaleIndex.Set(level);
			
			global::Assets.ViewModel.Base.Controls.MainScene.Map.GlobalMapTowerLocationContext.SetOccupant(this, this.Note);
			
			this.View.Set(new global::Assets.ViewModel.Base.Controls.MainScene.Map.GlobalMapBaseTowerLocationContext.TowerLocationView
			{
				TowerId = this.Note.Id,
				Name = this.Note.Name,
				MapPos = mapPos,
				Level = level,
				LevelString = string.Format(Localizer.Instance.Localize("UnitMapTooltip_level"), level)
			});
			this.GlobalMapStateOnChange();
		}
		
		public override void OpenMenu()
		{
			AppViewModel.Popups.Open(global::Assets.ViewModel.Base.PopupType.GlobalMapEmitterMenuPopup, this.Note);
		}
		
		/// <summary>
		/// Fills the holder's emblem and short name; the alliance note may arrive later, and its
		/// arrival refreshes the marker again.
		/// </summary>
		internal static void SetOccupant(global::Assets.ViewModel.Base.Controls.MainScene.Map.GlobalMapBaseTowerLocationContext context, LocationNote note)
		{
			var allianceNote = note.OccupantAllianceId.HasValue && AppModel.AllianceNotes.Contains(note.OccupantAllianceId.Value)
				? AppModel.AllianceNotes[note.OccupantAllianceId.Value]
				: null;
			context.HasPlayerOwner.Set(note.OccupantAllianceId.HasValue && note.OccupantAllianceId.Value > 0);
			context.AvatarAbr.Set(allianceNote != null ? allianceNote.ShortName : string.Empty);
			if (allianceNote != null)
			{
				context.AllianceEmblem.Set(allianceNote);
			}
		}
	}
}
