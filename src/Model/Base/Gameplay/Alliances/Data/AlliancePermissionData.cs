/*
 * Holds a permission value per rank number; Update replaces the whole dictionary reference with
 * the incoming one rather than merging entries.
 */
using System.Collections.Generic;
using Json;

namespace Assets.Model.Base.Gameplay.Alliances.Data
{
	public class AlliancePermissionData : IUpdatable<AlliancePermissionData>
	{
		[Json("p")]
		public Dictionary<int, int> PermissionByRank;

		public AlliancePermissionData()
		{

		}

		public void Update(UserEditContext user, AlliancePermissionData other)
		{
			PermissionByRank = other.PermissionByRank;
		}

		public int CalcHash()
		{
			return 0;
		}
	}
}
