/*
 * Map view model for a mine location backed by a LocationNote. Positions are refreshed every time.
 * The view record, mine type index and sprite are rebuilt only when the note has changed, using
 * the mine type looked up in static data.
 */
namespace Assets.ViewModel.Base.Controls.MainScene.Map
{
	using Assets.Model.Base.Gameplay.Locations.Mines;
	using Assets.Model.Base.Gameplay.Locations.Notes;
	using Assets.Model.Base.Gameplay.Static.Data;
	using Assets.Model.Base.Gameplay;
	using Assets.Model.Base.Gameplay.Static;
	using Assets.ViewModel.Base.Common.Contextes.Core;
	
	public class GlobalMapLocationContext : global::Assets.ViewModel.Base.Controls.MainScene.Map.GlobalMapItemContext<LocationNote>
	{
		public class LocationView
		{
			public MineKindId Kind;
			
			public string LocationName;
			
			public int Level;
			
			public string MapPos;
		}
		
		public readonly Property<GlobalMapLocationContext.LocationView> View = new Property<GlobalMapLocationContext.LocationView>();
		
		public readonly StringProperty MineSprite = new StringProperty();
		
		public readonly IntProperty MineTypeIndex = new IntProperty();
		
		protected override bool CheckEquals(LocationNote value)
		{
			// Widens the id check, so a note with the same id but a new name or mine type counts
			// as new and triggers a rebuild.
			return base.CheckEquals(value) && this.Note.Name == value.Name && this.Note.MineInfo.TypeId == value.MineInfo.TypeId;
		}
		
		protected override void OnRefresh(UserReadContext user)
		{
			this.Position.Set(this.Note.MapPos, this.Note.ZPos);
			this.OriginalPosition.Set(this.Note.OriginalPos, this.Note.ZPos);
			
			// The static lookups and the localized string are done only after a new note arrives;
			// a plain refresh just moves the item.
			if (this.NoteChanged == true)
			{
				MineType mineType = StaticData.Current.MineData.GetMineType(this.Note.MineInfo.TypeId);
				
				if (mineType == null)
				{
					// With an unknown mine type the view, sprite and index keep their previous
					// values.
					return;
				}
				
				this.MineTypeIndex.Set((int)mineType.Kind);
				
				this.View.Set(new global::Assets.ViewModel.Base.Controls.MainScene.Map.GlobalMapLocationContext.LocationView
				{
					Kind = mineType.Kind,
					LocationName = this.Note.Name,
					Level = mineType.Level,
					MapPos = string.Format("{0} {1}; {2} {3}", Assets.Model.Base.Common.Localization.Localizer.Instance.Localize("forms-common-mapPosX"), this.Note.MapPos.X, Assets.Model.Base.Common.Localization.Localizer.Instance.Localize("forms-common-mapPosY"), this.Note.MapPos.Y)
				});
				// An icon key found in IconMapping is replaced by its mapped sprite name; any
				// other key is used as the sprite name itself.
				this.MineSprite.Set(LocationAvatarContext.IconMapping.ContainsKey(this.Note.Icon) ? LocationAvatarContext.IconMapping[this.Note.Icon] : this.Note.Icon);
			}
		}
		
		public override void OpenMenu()
		{
			AppViewModel.Popups.Open(global::Assets.ViewModel.Base.PopupType.GlobalMapLocationMenuPopup, this.Note);
		}
	}
}
