/*
 * Serialized cyborg state: ids of users cyborgs were made from, today's counts created by this
 * user and by others, and ids of users a cyborg was made for today.
 */
using System.Collections.Generic;
using Json;

namespace Assets.Model.Base.Gameplay.Misc
{
	public class UserCyborgData : IUpdatable<UserCyborgData>
	{
		[Json("u")]
		public List<long> CyborgUserIds;

		[Json("c")]
		public int TodayCyborgsCreatedByMe;
		[Json("f")]
		public int TodayCyborgsCreatedByOtherUsers;
		[Json("o")]
		public List<long> TodayCyborgsCreatedForUserIds;

		/// <summary>
		/// Only CyborgUserIds is synced, with null treated as an empty list. DataChanged is queued
		/// only when the lists differ, and the daily counters and the for-user list are not copied.
		/// </summary>
		public void Update(UserEditContext user, UserCyborgData other)
		{
			if ((CyborgUserIds ?? new List<long>()).IsDifferent(other.CyborgUserIds ?? new List<long>()))
			{
				CyborgUserIds = other.CyborgUserIds ?? new List<long>();
				user.CyborgData.DataChanged.Enqueue();
			}
		}

		/// <summary>
		/// Unlike Update, the hash covers all four fields.
		/// </summary>
		public int CalcHash()
		{
			int hashCode = 0;
			hashCode = (hashCode * 397) ^ (CyborgUserIds != null ? CyborgUserIds.CalcHash() : 0);
			hashCode = (hashCode * 397) ^ TodayCyborgsCreatedByMe;
			hashCode = (hashCode * 397) ^ TodayCyborgsCreatedByOtherUsers;
			hashCode = (hashCode * 397) ^ (TodayCyborgsCreatedForUserIds != null ? TodayCyborgsCreatedForUserIds.CalcHash() : 0);
			return hashCode;
		}
	}
}
