/*
 * Holds mine types from JSON and finds one by type id.
 */
using Json;
using System.Linq;

namespace Assets.Model.Base.Gameplay.Static.Data {
	public class StaticMineData
	{
		[Json.Json("t")]
		public MineType[] MineTypes;

		public MineType GetMineType( int typeId )
		{
			// First throws when no type matches.
			return MineTypes.First( m => m.TypeId == typeId );
		}
	}
}
