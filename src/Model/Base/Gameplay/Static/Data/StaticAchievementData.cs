/*
 * Holds achievement static data read from JSON. It looks up an achievement type by id and maps
 * type ids to Game Center ids through a fixed shift.
 */
using System;
using Json;

using System.Collections.Generic;

using Assets.Model.Base.Gameplay.Achievements;

using System.Linq;

namespace Assets.Model.Base.Gameplay.Static.Data
{
	public class StaticAchievementData
	{
		[Json("ap")] public Int32[] AchievementPrizes;
		[Json("at")] public AchievementType[] AchievementTypes;
		[Json(".pma")] public Dictionary<AchievementTypeId, List<String>> PlayMarketAchievementIdsByType;
		[Json(".gca")] public Int32 GameCenterAchievementShift;

		/// <summary>
		/// This is a linear scan. It returns null when nothing matches, and SingleOrDefault throws
		/// if two entries share the type id.
		/// </summary>
		public AchievementType GetAchievementType(AchievementTypeId typeId)
		{
			return this.AchievementTypes.SingleOrDefault(at =>
			{
				return at.TypeId == typeId;
			});
		}
		
		/// <summary>
		/// The result is the enum's integer value plus the shift, e.g. type 3 with shift 100 gives
		/// 103.
		/// </summary>
		public Int32 GetGameCenterAchievementId(AchievementTypeId typeId)
		{
			return ((Int32)typeId) + this.GameCenterAchievementShift;
		}
	}
}
