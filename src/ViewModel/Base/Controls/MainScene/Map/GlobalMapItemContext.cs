/*
 * Abstract base for an item placed on the global map. It holds a current and an original map
 * position, opens a menu, and compares its data with another item. Refresh marks the item
 * initialized and then passes the user context to the subclass's OnRefresh.
 */
namespace Assets.ViewModel.Base.Controls.MainScene.Map
{
	using Assets.ViewModel.Base.Common.Contextes;
	using Assets.Model.Base.Gameplay;
	
	public abstract class GlobalMapItemContext : RefreshableContext
	{
		protected override void Refresh(UserReadContext user)
		{
			// Set before OnRefresh runs, so the flag already reads true inside the subclass
			// refresh, including on the first one.
			this.Initialized = true;
			this.OnRefresh(user);
		}
		
		public bool Initialized
		{
			get;
			private set;
		}
		
		public readonly global::Assets.ViewModel.Base.Controls.MainScene.Map.MapPosProperty Position = new global::Assets.ViewModel.Base.Controls.MainScene.Map.MapPosProperty();
		
		public readonly global::Assets.ViewModel.Base.Controls.MainScene.Map.MapPosProperty OriginalPosition = new global::Assets.ViewModel.Base.Controls.MainScene.Map.MapPosProperty();
		
		public abstract void OpenMenu();
		
		protected abstract void OnRefresh(UserReadContext user);
		
		public abstract bool EqualsData(global::Assets.ViewModel.Base.Controls.MainScene.Map.GlobalMapItemContext other);
		
		public virtual void OpenOccupantMenu()
		{
		}
	}
}
