/*
 * Map view model for a raid location. It subscribes to raid location changes matching its note id.
 * On refresh it sets the positions and the destroyed flag. It then builds a view record and sprite
 * name from the static raid location type. A closed location or an unknown type falls back to the
 * shared Empty view and a fixed sprite. OpenMenu does nothing for a closed location, and
 * TogglePointer only sets the ShowPointer property.
 */
namespace Assets.ViewModel.Base.Controls.MainScene.Map
{
	using Assets.Model.Base.Gameplay.Raids.Data;
	using Assets.Model.Base.Gameplay.Static;
	using Assets.Model.Base.Gameplay;
	using Assets.ViewModel.Base.Common.Contextes.Core;
	using Assets.Views.Base.Controls.MainScene.Map;
	
	public class GlobalMapRaidLocationContext : global::Assets.ViewModel.Base.Controls.MainScene.Map.GlobalMapItemContext<RaidLocation>
	{
		public class RaidLocationView
		{
			/// <summary>
			/// One shared placeholder with Name "&lt;EMPTY&gt;" and default level, type and flags.
			/// Every item that falls back to it holds the same instance.
			/// </summary>
			public static readonly global::Assets.ViewModel.Base.Controls.MainScene.Map.GlobalMapRaidLocationContext.RaidLocationView Empty = new global::Assets.ViewModel.Base.Controls.MainScene.Map.GlobalMapRaidLocationContext.RaidLocationView
			{
				Name = "<EMPTY>"
			};
			
			public RaidLocationTypeId Type;
			
			public int Level;
			
			public string Name;
			
			public bool IsAttacking;
			
			public bool IsStoryMission;
		}
		
		public readonly Property<GlobalMapRaidLocationContext.RaidLocationView> View = new Property<GlobalMapRaidLocationContext.RaidLocationView>();
		
		public readonly BoolProperty IsDestroyed = new BoolProperty();
		
		public readonly BoolProperty ShowPointer = new BoolProperty();
		
		public readonly IntProperty LocationTypeIndex = new IntProperty();
		
		public readonly StringProperty TypeIndex = new StringProperty();
		
		protected override void Subscribe(UserReadContext user)
		{
			// With no note there is no id to filter on, so nothing is subscribed.
			if (this.NoteId == -1)
			{
				return;
			}
			
			base.Subscriber.Enable<RaidLocation>(user.Raids.LocationChanged, (RaidLocation rl) => rl.Id == this.NoteId);
		}
		
		protected override void OnRefresh(UserReadContext user)
		{
			this.Position.Set(new MapPosStruct(this.Note.MapPos, this.Note.ZPos));
			this.OriginalPosition.Set(new MapPosStruct(this.Note.OriginalPos, this.Note.ZPos));
			
			this.IsDestroyed.Set(this.Note.Closed);
			
			// A closed location is handled first, so it shows the placeholder whatever its type.
			if (this.IsDestroyed == true)
			{
				this.View.Set(global::Assets.ViewModel.Base.Controls.MainScene.Map.GlobalMapRaidLocationContext.RaidLocationView.Empty);
				this.TypeIndex.Set(GlobalMapUtils.GetRaidLocationSpriteName(false, 0, false, true));
				
				return;
			}

			// Rebuilding is skipped when a view exists and the note is unchanged, since position
			// and closed state are already up to date.
			if (this.View.Value != null && this.NoteChanged == false)
			{
				return;
			}
			
			RaidLocationType type = StaticData.GetRaidLocationType(this.Note.TypeId);
			
			if (type == null)
			{
				this.View.Set(global::Assets.ViewModel.Base.Controls.MainScene.Map.GlobalMapRaidLocationContext.RaidLocationView.Empty);
				this.TypeIndex.Set(GlobalMapUtils.GetRaidLocationSpriteName(false, 0, false, true));
				
				return;
			}
			
			// Gives 0 for AlwaysNeutral locations and 1 for any other kind.
			this.LocationTypeIndex.Set(type.KindId == RaidLocationKindId.AlwaysNeutral ? 0 : 1);
			
			this.View.Set(new global::Assets.ViewModel.Base.Controls.MainScene.Map.GlobalMapRaidLocationContext.RaidLocationView
			{
				Level = this.Note.Level,
				Type = this.Note.TypeId,
				Name = type.Name,
				IsAttacking = type.KindId == RaidLocationKindId.Attacking,
				IsStoryMission = (this.Note.StoryInfo != null)
			});
			
			// Reads the type back from the view just set; for example, a type whose enum value is
			// 3 passes 3.
			this.TypeIndex.Set(GlobalMapUtils.GetRaidLocationSpriteName(false, (int)this.View.Value.Type, false, true));
		}
		
		public override void OpenMenu()
		{
			if (this.Note.Closed == true)
			{
				return;
			}
			
			AppViewModel.Popups.Open(global::Assets.ViewModel.Base.PopupType.GlobalMapRaidLocationMenuPopup, this.Note);
		}
		
		public void TogglePointer(bool enabled)
		{
			this.ShowPointer.Set(enabled);
		}
	}
}
