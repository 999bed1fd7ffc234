// Stand-in for the Unity engine: the platform's social service (achievements). No service is
// reachable here: the local user is never signed in and reports fail.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		private static readonly ILocalUser User = new LocalUser();

		public static ILocalUser localUser { get { return User; } }

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (callback != null) callback(false);
		}

		public static void ShowAchievementsUI()
		{
		}
	}
}
