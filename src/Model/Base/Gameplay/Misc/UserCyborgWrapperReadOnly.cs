/*
 * Read-only view joining the user's cyborg data with StaticData limits and the sector's buildings.
 * On construction it subscribes to OnBuildingFinished, queuing DataChanged when a built building
 * adds daily cyborgs, because that changes CyborgsCreatedDailyLimit.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Users;

namespace Assets.Model.Base.Gameplay.Misc
{
	public abstract class UserCyborgWrapperReadOnly
	{
		protected readonly UserWrapper Wrapper;
		protected readonly UserCyborgData CyborgData;

		public UserEvent DataChanged = new UserEvent("Cyborg.DataChanged");
		
		protected UserCyborgWrapperReadOnly(User user, UserWrapper wrapper)
		{
			Wrapper = wrapper;

			CyborgData = user.GameData.CyborgData.MustBeUpdatable();

			Wrapper.Sector.OnBuildingFinished.Subscribe(OnBuildingHandler);
		}
		
		private void OnBuildingHandler(UserReadContext context, SceneObject so)
		{
			if (so.IsBuilt && (so.GetBuildingLevelInfo().CyborgsPerDay ?? 0) > 0)
			{
				DataChanged.Enqueue();
			}
		}

		/// <summary>
		/// Total cap is the static limit plus the sector's bonus.
		/// </summary>
		public int CyborgsLimit => StaticData.Current.CyborgData.CyborgsLimit + Wrapper.Sector.GetCyborgsTotalLimitBonus();
		public int CyborgsCount => CyborgData.CyborgUserIds.Count;
		/// <summary>
		/// Static daily limit plus CyborgsPerDay summed over built buildings, with null counting as
		/// 0. For example 3 + 2 + 1 = 6.
		/// </summary>
		public int CyborgsCreatedDailyLimit
		{
			get
			{
				var fromStaticData = StaticData.Current.CyborgData.CyborgsCreatedDailyLimit;
				var fromBuildings = (from so in Wrapper.Sector.Buildings where so.IsBuilt select so.GetBuildingLevelInfo().CyborgsPerDay ?? 0).Sum();
				return fromStaticData + fromBuildings;
			}
		}
		public int TodayCyborgsCreatedByMe => CyborgData.TodayCyborgsCreatedByMe;
		/// <summary>
		/// Remaining creations today. Example: limit 6 with 4 created gives 2.
		/// </summary>
		public int MutagenCount => CyborgsCreatedDailyLimit - TodayCyborgsCreatedByMe;

		/// <summary>
		/// Returns the first friend, in FriendUserIds order, who is not yet a cyborg source, or
		/// null when every friend is.
		/// </summary>
		public long? GetFriendForCyborg()
		{
			var friends = Wrapper.KnownUsers.FriendUserIds;
			var i = friends.FindIndex(f => !CyborgData.CyborgUserIds.Contains(f));
			if (i < 0)
				return null;
			return friends[i];
		}

		/// <summary>
		/// Applies the same filter and keeps at most maxCount friends, in list order.
		/// </summary>
		public List<long> GetFriendsForCyborg(int maxCount)
		{
			return Wrapper.KnownUsers.FriendUserIds.Where(f => !CyborgData.CyborgUserIds.Contains(f)).Take(maxCount).ToList();
		}

		public bool IsCyborgCreatedFor(long userId)
		{
			return CyborgData != null && CyborgData.TodayCyborgsCreatedForUserIds.Contains(userId);
		}

		/// <summary>
		/// Null CyborgData gives false. Otherwise compares today's recipient count with the static
		/// daily limit for other users.
		/// </summary>
		public bool CyborgsCreatedForUsersLimitReached()
		{
			return CyborgData != null && AotFixes.AotCount(CyborgData.TodayCyborgsCreatedForUserIds) >= StaticData.Current.CyborgData.CyborgsCreatedForOtherUsersDailyLimit;
		}
	}
}
