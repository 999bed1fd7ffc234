/*
 * Records cyborg creation. CyborgCreated appends the source ids and adds their number to today's
 * by-me counter, while CyborgCreatedForFriend records the recipient. Both queue DataChanged and
 * require the lists to exist.
 */
using Assets.Model.Base.Gameplay.Users;

namespace Assets.Model.Base.Gameplay.Misc
{
	public class UserCyborgWrapper : UserCyborgWrapperReadOnly
	{
		public UserCyborgWrapper(User user, UserWrapper wrapper)
			: base(user, wrapper)
		{
		}

		public void CyborgCreated(params long[] fromIds)
		{
			CyborgData.CyborgUserIds.AddRange(fromIds);
			CyborgData.TodayCyborgsCreatedByMe += fromIds.Length;
			DataChanged.Enqueue();
		}
		
		public void CyborgCreatedForFriend(long forId)
		{
			CyborgData.TodayCyborgsCreatedForUserIds.Add(forId);
			DataChanged.Enqueue();
		}
	}
}
