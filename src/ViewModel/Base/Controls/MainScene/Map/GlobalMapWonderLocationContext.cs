/*
 * Fills the global map marker for a wonder from its location note: position, localized
 * coordinates, icon, occupant and a view record, then runs the shared map state handler. The
 * occupant is set through the tower context's helper, and opening the menu hands the same note to
 * the wonder popup.
 */
namespace Assets.ViewModel.Base.Controls.MainScene.Map
{
	using Assets.Model.Base.Common.Localization;
	using Assets.Model.Base.Gameplay;
	using Assets.Model.Base.Gameplay.Locations.Notes;
	
	/// <summary>
	/// The wonder marker on the global map: its view data, icon and the emblem of the alliance
	/// that holds it. The wonder icon shows in both map modes.
	/// </summary>
	public class GlobalMapWonderLocationContext : global::Assets.ViewModel.Base.Controls.MainScene.Map.GlobalMapBaseTowerLocationContext
	{
		protected override bool CheckEquals(LocationNote value)
		{
			// The occupying alliance is compared too, so a note that differs only in its occupant
			// counts as a different value.
			return base.CheckEquals(value) && this.Note.OccupantAllianceId == value.OccupantAllianceId;
		}
		
		protected override void OnRefresh(UserReadContext user)
		{
			this.Position.Set(this.Note.MapPos, this.Note.ZPos);
			this.OriginalPosition.Set(this.Note.OriginalPos, this.Note.ZPos);
			
			// Built once and reused for MapPos and for the view record below; the localized X and
			// Y labels each precede their coordinate.
			var mapPos = string.Format("{0} {1}; {2} {3}", Localizer.Instance.Localize("forms-common-mapPosX"), this.Note.MapPos.X, Localizer.Instance.Localize("forms-common-mapPosY"), this.Note.MapPos.Y);
			this.MapPos.Set(mapPos);
			this.GlobalMapImageProperty.Set(this.Note.Icon);
			this.ShowWonderIcon.Set(true);
			
			global::Assets.ViewModel.Base.Controls.MainScene.Map.GlobalMapTowerLocationContext.SetOccupant(this, this.Note);
			
			this.View.Set(new global::Assets.ViewModel.Base.Controls.MainScene.Map.GlobalMapBaseTowerLocationContext.TowerLocationView
			{
				TowerId = this.Note.Id,
				Name = this.Note.Name,
				MapPos = mapPos
			});
			this.GlobalMapStateOnChange();
		}
		
		public override void OpenMenu()
		{
			AppViewModel.Popups.Open(global::Assets.ViewModel.Base.PopupType.GlobalMapWonderMenuPopup, this.Note);
		}
	}
}
