/*
 * Holds an alliance's tower state: occupied tower ids, tower levels, nested troop statistics,
 * members allowed to return tower troops and territory figures. Update copies each field from the
 * incoming object by reference, then passes the occupied tower list to the location notes with the
 * current alliance id. TroopsStats and AllianceUserTroopsStats are the nested statistic records.
 */
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Common;
using Json;

namespace Assets.Model.Base.Gameplay.Alliances.Data
{
	public class AllianceTowerData : IUpdatable<AllianceTowerData>
	{
		[Json("t")]
		public List<long> OccupiedTowerIds;

		[Json("s")]
		public Dictionary<long, Dictionary<long, AllianceUserTroopsStats>> TowerUserTroopsStats;

		[Json("l")]
		public Dictionary<long, int> TowerLevels;

		[Json("p")]
		public List<long> MembersPermittedToReturnTowerTroops;

		[Json("r")]
		public double OccupiedTeritory;

		[Json("u")]
		public double OccupiedTeritoryPure;

		public AllianceTowerData()
		{

		}

		public void Update(UserEditContext user, AllianceTowerData other)
		{
			OccupiedTowerIds = other.OccupiedTowerIds;
			TowerUserTroopsStats = other.TowerUserTroopsStats;
			TowerLevels = other.TowerLevels;
			MembersPermittedToReturnTowerTroops = other.MembersPermittedToReturnTowerTroops;
			OccupiedTeritory = other.OccupiedTeritory;
			OccupiedTeritoryPure = other.OccupiedTeritoryPure;
			// The id comes from the user context, not from other, so user.Alliance must already be
			// set. The call runs after the assignments, so it sees the new tower list.
			AppModel.LocationNotes.UpdateAllianceOwner(OccupiedTowerIds, user.Alliance.Id);
		}

		public int CalcHash()
		{
			return 0;
		}
	}

	public class TroopsStats
	{
		[Json("c")]
		public long Count;

		[Json("p")]
		public double Power;
	}

	public class AllianceUserTroopsStats
	{
		[Json("a")]
		public Dictionary<int, TroopsStats> AttackPowerByGroup;

		[Json("d")]
		public Dictionary<int, TroopsStats> DefensivePowerByGroup;

		[Json("i")]
		public Dictionary<int, TroopsStats> IntelligencePowerByGroup;

		[Json("s")]
		public Dictionary<int, TroopsStats> AttackingIntelligencePowerByGroup;
	}
}
