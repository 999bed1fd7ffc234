/*
 * Carries tower settings from JSON: upgrade prices, the top tower level, antigen limits per level,
 * and the distance step, penalties, maximum distance and per-level penalty for antigen transfer.
 */
using Assets.Model.Base.Gameplay.Common;
using Json;

namespace Assets.Model.Base.Gameplay.Static.Data {
	public class StaticTowerData
	{
		[Json.Json("u")]
		public Resources[] UpgradePrice;

		[Json.Json("t")]
		public int MaximumTowerLevel;

		[Json.Json("a")]
		public double[] AntigenLimitByLevel;

		[Json.Json("s")]
		public double AntigenTransferDistanceStep;

		[Json.Json("w")]
		public double[] AntigenTransferPenaltyForDistanceSteps;

		[Json.Json("d")]
		public double AntigenTransferMaxDistance;

		[Json.Json("z")]
		public double AntigenTransferPenaltyPerTowerLevel;
	}
}
