namespace Assets.ViewModel.Base.Controls.MainScene.Map
{
	using Assets.Model.Base.Gameplay.Map;
	using Assets.ViewModel.Base.Common.Contextes.Core;

	public class MapRectProperty : Property<MapRectStruct>
	{
		/// <summary>
		/// The rect as the map commands take it.
		/// </summary>
		public MapRect GetRect()
		{
			return this.Value.ToMapRect();
		}
	}
}
