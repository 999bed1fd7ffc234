/*
 * Holds a user agreement token with its cluster and user ids.
 */
using Json;

namespace Assets.Model.Base.Gameplay.Login
{
	public class UserAgreementToken
	{
		[JsonAttribute]
		public string Token;

		[JsonAttribute]
		public int? ClusterId;

		[JsonAttribute]
		public string UserId;
	}
}
