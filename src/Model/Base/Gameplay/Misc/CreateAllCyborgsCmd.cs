/*
 * Command that turns as many friends as allowed into cyborgs at once. Validate checks the
 * laboratory, the friends, the mutagen and the free slots, then picks the friends and stores them
 * in the request. Edit then adds that many cyborg troops, records the friends and shows a
 * notification. Validate must run before Edit, because the constructor leaves the friend list
 * empty.
 */
using System.Collections.Generic;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Misc
{
	public class CreateAllCyborgsCmd : UserEditCmd<CreateAllCyborgsCmd.Input, Void>
	{
		public CreateAllCyborgsCmd() : base()
		{
			Init("CreateAllCyborgs", new Input());
		}

		protected override void Validate(UserReadContext user, Input input)
		{
			if (!user.Sector.HasActiveBuilding(600, 1))
			{
				throw new ClientLogicException(ErrorCode.Cyborg_CyborgLaboratoryRequired, "Cyborg laboratory is required to create cyborgs");
			}
			if (user.FriendIds.Count == 0)
			{
				throw new ClientLogicException(ErrorCode.Cyborg_NeedMoreFriendsToCreateCyborg, "No friends");
			}
			if (user.CyborgData.MutagenCount <= 0)
			{
				throw new ClientLogicException(ErrorCode.Cyborg_CyborgsCreatedDailyLimitReached, "Cyborgs dialy limit reached");
			}
			// Free slots are the limit minus the current count.
			int freeSlots = user.CyborgData.CyborgsLimit - user.CyborgData.CyborgsCount;
			if (freeSlots <= 0)
			{
				throw new ClientLogicException(ErrorCode.Cyborg_TotalCyborgsLimitReached, "Cyborgs limit reached");
			}
			// The cap is the smaller of mutagen and free slots, e.g. 3 mutagen, limit 10, 8
			// cyborgs → 2 free → cap 2.
			int maxCyborgs = System.Math.Min(user.CyborgData.MutagenCount, freeSlots);
			List<long> friendsForCyborg = user.CyborgData.GetFriendsForCyborg(maxCyborgs);
			if (friendsForCyborg.Count == 0)
			{
				throw new ClientLogicException(ErrorCode.Cyborg_NeedMoreFriendsToCreateCyborg, "Need more friends to create cyborg");
			}
			// Stored in the request so that Edit works from the same friend list.
			Request.Value.FriendUserIds = friendsForCyborg;
		}

		protected override void Edit(UserEditContext user, Input input, Void output)
		{
			// The troop count equals the number of chosen friends, not the cap.
			user.Troops.AddTroops((int)TroopsTypeId.CyborgUnit1, Request.Value.FriendUserIds.Count);
			user.CyborgData.CyborgCreated(Request.Value.FriendUserIds.ToArray());
			AppModel.Notifications.PushLocalizedNotification(Localizer.Instance.Localize("engine-view-objectView-geoSceneObjectView-manyCyborgs", input.FriendUserIds.Count), NotificationGroupId.None);
		}

		protected override void EditOnFullUserRefresh(UserEditContext user, Input input, Void output)
		{
			// On a full refresh only the notification is repeated; troops and cyborg data are left
			// untouched.
			AppModel.Notifications.PushLocalizedNotification(Localizer.Instance.Localize("engine-view-objectView-geoSceneObjectView-manyCyborgs", input.FriendUserIds.Count), NotificationGroupId.None);
		}

		public class Input
		{
			[JsonAttribute("u")]
			public List<long> FriendUserIds;
		}
	}
}
