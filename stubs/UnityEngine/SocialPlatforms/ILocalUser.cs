// Stand-in for the Unity engine: the signed-in user of the social service.
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		string userName { get; }

		string id { get; }

		bool authenticated { get; }

		void Authenticate(Action<bool> callback);
	}
}
