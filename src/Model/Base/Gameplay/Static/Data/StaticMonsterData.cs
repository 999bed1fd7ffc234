/*
 * Holds monster types, monster skins and radar filter entries from JSON; the getters scan their
 * lists by id and return the default when nothing matches.
 */
using Json;
using System.Collections.Generic;

namespace Assets.Model.Base.Gameplay.Static.Data {
	public class StaticMonsterData
	{
		[Json.Json("m")]
		public List<MonsterType> MonsterTypes;
		[Json.Json("s")]
		public List<MonsterSkinType> MonsterSkinTypes;
		[Json.Json("f")]
		public List<RadarFileterItem> RadarFilterItems;

		/// <summary>
		/// Each entry pairs an array of hero levels with an array of monster levels.
		/// </summary>
		public class RadarFileterItem
		{
			[Json.Json("h")]
			public int[] HeroLevels;
			[Json.Json("m")]
			public int[] MonsterLevels;
		}

		public MonsterType GetMonsterType( int typeId )
		{
			return MonsterTypes.Find( m => m.Id == typeId );
		}

		public MonsterSkinType GetMonsterSkinType( int skinTypeId )
		{
			return MonsterSkinTypes.Find( s => s.Id == skinTypeId );
		}
	}
}
