using System.Collections.Generic;
using Json;

namespace Assets.Model.Base.Gameplay.Messages
{
	/// <summary>
	/// The server's record of which global messages the player has read.
	/// </summary>
	public class UserGlobalMessageData : IUpdatable<UserGlobalMessageData>
	{
		[JsonAttribute("r")]
		public List<int> ReadIds;

		public void Update(UserEditContext user, UserGlobalMessageData other)
		{
			ReadIds = other.ReadIds;
		}

		public int CalcHash()
		{
			return ReadIds == null ? 0 : UpdatableUtils.CalcHash(ReadIds);
		}
	}
}
