/*
 * Command that records, through CyborgCreatedForFriend, a cyborg made for the given friend; it
 * adds no troops and defines no checks of its own.
 */
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Misc
{
	public class CreateCyborgForUserCmd : UserEditCmd<CreateCyborgForUserCmd.Input, Void>
	{
		public CreateCyborgForUserCmd(long friendId)
		{
			Init("CreateCyborgForUser", new Input
			{
				FriendUserId = friendId
			});
		}

		protected override void Edit(UserEditContext user, Input input, Void output)
		{
			user.CyborgData.CyborgCreatedForFriend(input.FriendUserId);
		}

		public class Input
		{
			[JsonAttribute("u")]
			public long FriendUserId;
		}
	}
}
