/*
 * Lets a map position and a draw height be set in one call, stored as a MapPosStruct and read back
 * unchanged.
 */
namespace Assets.ViewModel.Base.Controls.MainScene.Map
{
	using Assets.Model.Base.Gameplay.Map;
	using Assets.ViewModel.Base.Common.Contextes.Core;

	public class MapPosProperty : Property<MapPosStruct>
	{
		public bool Set(MapPos pos, int z = 0)
		{
			return this.Set(new MapPosStruct(pos, z));
		}

		public MapPosStruct GetPos()
		{
			return this.Value;
		}
	}
}
