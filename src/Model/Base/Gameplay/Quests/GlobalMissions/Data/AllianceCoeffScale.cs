/*
 * A scale of long points to double coefficients that also carries a member-count range. Points and
 * coefficients are added through the base Add, and Clone copies the range as well.
 */
#region Using Directives

using System;

using Json;

#endregion

namespace Assets.Model.Base.Gameplay.Quests.GlobalMissions.Data
{
	public class AllianceCoeffScale : Scale<long, double>
	{
		[Json("x")]
		public int AllianceMembersCountMin;

		[Json("y")]
		public int AllianceMembersCountMax;

		public AllianceCoeffScale()
		{}

		public AllianceCoeffScale(int minMembers, int maxMembers)
		{
			AllianceMembersCountMin = minMembers;
			AllianceMembersCountMax = maxMembers;
		}

		public new AllianceCoeffScale Add(long point, double coeff)
		{
			return (AllianceCoeffScale)base.Add(point, coeff);
		}

		/// <summary>
		/// Assign adds each point of src on top of the existing ones rather than replacing them, so
		/// a point present in both makes the SortedList throw on the duplicate key.
		/// </summary>
		public AllianceCoeffScale Assign(Scale<long, double> src)
		{
			if (src == null)
			{
				throw new ArgumentNullException();
			}

			foreach (var kvp in src.Items)
			{
				Add(kvp.Key, kvp.Value);
			}

			return this;
		}

		public new AllianceCoeffScale Clone()
		{
			// The base clone copies only Items, so the range fields are copied here by hand.
			var clone = base.Clone<AllianceCoeffScale>();

			clone.AllianceMembersCountMin = AllianceMembersCountMin;
			clone.AllianceMembersCountMax = AllianceMembersCountMax;

			return clone;
		}
	}
}
