/*
 * Command that makes one cyborg from a given friend: Edit adds one troop of type 33 and records
 * that friend in the cyborg data, with no checks of its own.
 */
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Misc
{
	public class CreateCyborgCmd : UserEditCmd<CreateCyborgCmd.Input, Void>
	{
		public CreateCyborgCmd(long friendId)
		{
			Init("CreateCyborg", new Input
			{
				FriendUserId = friendId
			});
		}

		protected override void Edit(UserEditContext user, Input input, Void output)
		{
			user.Troops.AddTroops(33, 1L);
			user.CyborgData.CyborgCreated(input.FriendUserId);
		}

		public class Input
		{
			[JsonAttribute("u")]
			public long FriendUserId;
		}
	}
}
