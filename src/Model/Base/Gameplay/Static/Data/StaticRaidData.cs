/*
 * Holds raid location types and a bonus refresh count from JSON, and finds a location type by its
 * id.
 */
using Assets.Model.Base.Gameplay.Raids.Data;
using Json;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Model.Base.Gameplay.Static.Data {
	public class StaticRaidData
	{
		[Json.Json( "t" )]
		public List<RaidLocationType> RaidLocationTypes;

		/// <summary>
		/// Количество бонусных обновлений случайной локации
		/// </summary>
		[Json.Json(".r")]
		public int BonusRefreshesMaxCount;

		public RaidLocationType GetLocationType( RaidLocationTypeId typeId )
		{
			// FirstOrDefault yields the default, rather than throwing, when no type matches.
			return RaidLocationTypes.FirstOrDefault( l => l.Id == typeId );
		}
	}
}
