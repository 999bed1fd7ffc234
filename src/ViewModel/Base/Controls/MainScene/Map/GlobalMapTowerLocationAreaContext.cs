/*
 * Map view model for a tower's area, backed by a LocationNote. A note counts as new when its
 * occupant alliance or tower level changes. Each refresh sets both positions at depth 0 and raises
 * OnRefreshed, so listeners can redraw the area from LocationNote. OpenMenu does nothing.
 */
namespace Assets.ViewModel.Base.Controls.MainScene.Map
{
	using Assets.Model.Base.Gameplay.Alliances.Notes;
	using Assets.Model.Base.Gameplay.Locations.Notes;
	using Assets.Model.Base.Gameplay;
	
	public class GlobalMapTowerLocationAreaContext : global::Assets.ViewModel.Base.Controls.MainScene.Map.GlobalMapItemContext<LocationNote>
	{
		public event System.Action<global::Assets.ViewModel.Base.Controls.MainScene.Map.GlobalMapTowerLocationAreaContext> OnRefreshed;
		
		public LocationNote LocationNote
		{
			get
			{
				return this.Note;
			}
		}
		
		protected override bool CheckEquals(LocationNote value)
		{
			// Only these fields affect the area, so other note changes neither mark it dirty nor
			// raise OnRefreshed.
			return base.CheckEquals(value) && this.Note.OccupantAllianceId == value.OccupantAllianceId && this.Note.TowerInfo.Level == value.TowerInfo.Level;
		}
		
		protected override void OnRefresh(UserReadContext user)
		{
			this.Position.Set(this.Note.MapPos, 0);
			this.OriginalPosition.Set(this.Note.OriginalPos, 0);
			
			// Raised after the positions are set, so handlers read the updated values.
			if (this.OnRefreshed != null)
			{
				this.OnRefreshed(this);
			}
		}
		
		public override void OpenMenu()
		{
		}
	}
}
