/*
 * Asks the server, within the given segment, to repair a building in a friend's sector, identified
 * by the friend's user id and the building id. Before starting, it refuses if the current user's
 * sector already lists that friend in BuildingRepairedForUserIds; a null list counts as no
 * repairs. A successful reply changes nothing locally.
 */
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Network.GameServer;
using Json;


namespace Assets.Model.Base.Gameplay.Shop.Commands
{
	public class RepairBuildingForFriendCmd : GameCmd<RepairBuildingForFriendCmd.Input, Void>
	{
		private long _userId;

		public RepairBuildingForFriendCmd(long userId, int segmentId, long buildingId)
		{
			_userId = userId;

			Init("RepairBuildingForFriend",
				new Input { UserId = userId, BuildingId = buildingId })
				.SetSegment(segmentId);
		}

		protected override bool OnStarting()
		{
			using (var user = AppModel.ReadUserOrUseCurrent())
			{
				if (user.Sector.BuildingRepairedForUserIds != null && user.Sector.BuildingRepairedForUserIds.Contains(_userId))
				{
					throw new ClientLogicException(ErrorCode.Sector_YouAlreadyRepairedBuildingForUserToday, "You have already repaired a Gun Turret for your Friend today! Help other Friends to protect their Sectors.");
				}
			}

			return base.OnStarting();
		}

		protected override void OnOk(Void result)
		{
		}
		
		public class Input
		{
			[JsonAttribute("u")]
			public long UserId;

			[JsonAttribute("b")]
    		public long BuildingId;
		}
	}
}
