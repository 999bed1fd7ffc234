// Stand-in for the Google Play Games device plug-in (Assets.Dependencies.Social.GooglePlayGames).
// Off a device there are no Play services: the plug-in is not active and never signed in; a login
// answers failed (a login error, not a refusal) through its callback.
using System;
using System.Collections.Generic;

namespace Assets.Dependencies.Social.GooglePlayGames
{
    public static class GoogleGamesPlugin
    {
        private static Action _logoutCallback;

        public static bool IsActive { get { return false; } }

        public static string AccountName { get { return null; } }

        /// <summary>
        /// Achievements unlocked through the plug-in, in order.
        /// </summary>
        public static readonly List<string> UnlockedAchievements = new List<string>();

        public static void Init(Action logoutCallback)
        {
            _logoutCallback = logoutCallback;
        }

        public static void Login(bool force, Action<bool, bool> callback)
        {
            if (callback != null)
            {
                callback(false, true);
            }
        }

        public static void Logout()
        {
        }

        public static void ShowAchievements()
        {
        }

        public static void UnlockAchievement(string id)
        {
            lock (UnlockedAchievements)
            {
                UnlockedAchievements.Add(id);
            }
        }
    }
}
