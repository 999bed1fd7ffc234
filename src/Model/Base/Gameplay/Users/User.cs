using Assets.Model.Base.Gameplay.Users.Data;
using Json;

namespace Assets.Model.Base.Gameplay.Users
{
	/// <summary>
	/// One player as the server sends it at sign-in: id, game state and social profile.
	/// </summary>
	public class User
	{
		[JsonAttribute("i")]
		public long Id;

		[JsonAttribute("g")]
		public UserGameData GameData;

		[JsonAttribute("s")]
		public UserSocialData SocialData;
	}
}
