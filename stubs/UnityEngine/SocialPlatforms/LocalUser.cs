// Stand-in for the Unity engine: a local user that can never sign in.
using System;

namespace UnityEngine.SocialPlatforms
{
	internal sealed class LocalUser : ILocalUser
	{
		public string userName { get { return string.Empty; } }

		public string id { get { return string.Empty; } }

		public bool authenticated { get { return false; } }

		public void Authenticate(Action<bool> callback)
		{
			if (callback != null) callback(false);
		}
	}
}
