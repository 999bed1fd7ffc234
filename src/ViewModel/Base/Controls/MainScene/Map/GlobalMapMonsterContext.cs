/*
 * Map view model for a monster, stored in the same LocationNote type as locations. Each refresh
 * reloads the note from the shared LocationNotes store by id. It then fills the name, level,
 * health and a sprite chosen from the monster's dead, gone or alive state. Refreshes are triggered
 * by note-change events for this monster's id. OpenMenu either shows a notification for a dead or
 * gone monster or opens the interaction popup.
 */
namespace Assets.ViewModel.Base.Controls.MainScene.Map
{
	using Assets.Model.Base.Gameplay.Locations.Notes;
	using Assets.Model.Base.Gameplay.Static.Data;
	using Assets.Model.Base.Gameplay.Static;
	using Assets.Model.Base.Gameplay;
	using Assets.Model.Base;
	using Assets.Model.Base.Gameplay.Users.Data;
	using Assets.ViewModel.Base.Common.Contextes.Core;
	
	public class GlobalMapMonsterContext : global::Assets.ViewModel.Base.Controls.MainScene.Map.GlobalMapItemContext<LocationNote>
	{
		public readonly StringProperty Url = new StringProperty();
		
		public readonly StringProperty Name = new StringProperty();
		
		public readonly IntProperty Level = new IntProperty();
		
		public readonly DoubleProperty Health = new DoubleProperty();
		
		public readonly DoubleProperty MaxHelath = new DoubleProperty();
		
		public readonly BoolProperty IsDead = new BoolProperty();
		
		public readonly BoolProperty IsGone = new BoolProperty();
		
		public readonly BoolProperty ShouldHideBrief = new BoolProperty();
		
		private const string DeadSpriteName = "TDRu_monster_dead";
		
		private const string GoneSpriteName = "TDRu_monster_escape";
		
		protected override void Subscribe(UserReadContext user)
		{
			// The filter drops change events for other notes, so only this monster's updates cause
			// a refresh.
			base.Subscriber.Enable<long>(AppModel.LocationNotes.NoteChanged, (long id) => this.NoteId == id);
		}
		
		protected override void OnRefresh(UserReadContext user)
		{
			// Reads the latest note from the store instead of relying on the one given to Set,
			// which may be outdated.
			this.Note = AppModel.LocationNotes[this.Note.Id];
			
			// If the note has left the store or no longer describes a monster, the properties keep
			// their last values.
			if (this.Note == null || this.Note.IsMonster == false)
			{
				return;
			}
			
			this.Position.Set(this.Note.MapPos, this.Note.ZPos);
			this.OriginalPosition.Set(this.Note.OriginalPos, this.Note.ZPos);
			
			MonsterType monsterType = StaticData.Current.MonsterData.GetMonsterType(this.Note.MonsterInfo.MonsterTypeId);
			
			if (monsterType == null)
			{
				// A missing monster type or skin also stops the refresh before any display
				// property changes.
				return;
			}
			
			MonsterSkinType skin = StaticData.Current.MonsterData.GetMonsterSkinType(this.Note.MonsterInfo.MonsterSkinTypeId);
			
			if (skin == null)
			{
				return;
			}
			
			this.IsDead.Set(this.Note.MonsterInfo.IsDead);
			// A dead monster is never reported as gone, so dead takes priority over gone.
			this.IsGone.Set(this.IsDead == false ? this.Note.MonsterInfo.IsGoneOptimized(monsterType) : false);
			
			this.Name.Set(skin.Name);
			this.Level.Set(monsterType.Level);
			
			// The sprite is chosen in this order: dead, then gone, then the skin's own URL.
			this.Url.Set(this.IsDead ? DeadSpriteName : (this.IsGone ? GoneSpriteName : skin.Url));
			
			this.Health.Set(this.Note.MonsterInfo.CurrentHealthPoints);
			this.MaxHelath.Set(monsterType.MaxHealthPoints);
			
			this.ShouldHideBrief.Set(this.IsDead.Value || this.IsGone.Value);
		}
		
		public override void OpenMenu()
		{
			if (this.IsDead)
			{
				// A dead or gone monster cannot be interacted with, so the player gets a
				// notification instead of the popup.
				AppModel.Notifications.Push("notification-monsters_monsterIsDead", NotificationGroupId.None);
			}
			else if (this.IsGone)
			{
				AppModel.Notifications.Push("notification-monsters_monsterIsGone", NotificationGroupId.None);
			}
			else
			{
				AppViewModel.Popups.Open(global::Assets.ViewModel.Base.PopupType.MonsterInteractionPopup, new global::Assets.ViewModel.Base.Popups.MonsterInteractionPopupContext.State
				{
					Id = this.NoteId
				});
			}
		}
	}
}
