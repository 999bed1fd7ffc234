/*
 * Wraps the Google Play Games plugin: it tracks whether the user is signed in, forces a login when
 * needed, shows the achievements UI and reports unlocked achievements. Init must run first so that
 * a logout made in the native UI also resets the local state. Sign-in state changes only in
 * LoginCallback (on each login result) and OnLogout. UnlockAchievement reports an id at most once
 * until Clear or a logout. The report itself is handed to the main thread dispatcher.
 */
namespace Assets.Model.Base.Common.SocialInteraction
{
    using System;
    using System.Collections.Generic;

    using Assets.Model.Base.Common.Logging;
    using Assets.Dependencies.Social.GooglePlayGames;

    public class GooglePlayManager
    {
        #region shared

        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Written only by LoginCallback and OnLogout; volatile so reads on other threads see the
        /// latest write.
        /// </summary>
        private volatile bool _isAuthenticated;
        /// <summary>
        /// Ids already handed to the plugin since the last Clear or logout, so UnlockAchievement
        /// never reports one twice.
        /// </summary>
        private readonly List<string> _unlockedAchievements = new List<string>();

        public bool IsSupported
        {
            get { return GoogleGamesPlugin.IsActive; }
        }

        public bool IsAuthenticated
        {
            get { return _isAuthenticated; }
            private set { _isAuthenticated = value; }
        }

        public string UserName
        {
            // Null whenever not authenticated, so callers can't read an account name after logout.
            get { return IsAuthenticated ? GoogleGamesPlugin.AccountName : null; }
        }

        public void Init()
        {
            // Registers InternalLogoutCallback so a logout from the native UI resets local state;
            // call before the login methods.
            GoogleGamesPlugin.Init(InternalLogoutCallback);
        }

        public void ForceLogin(Action<bool, bool> callback)
        {
            GoogleGamesPlugin.Login(true, (success, granted) =>
            {
                // Internal state is updated before the caller's callback runs, so the callback
                // already sees the new IsAuthenticated.
                LoginCallback(success, granted);

                if (callback != null)
                {
                    callback(success, granted);
                }
            });
        }

        public void Logout()
        {
            GoogleGamesPlugin.Logout();
            OnLogout();
        }

        public void TryShowAchievements(Action<bool, bool> loginCallback)
        {
            UnityEngine.Debug.Log("TryShow GooglePlayGames achievements: try to show");

            if (IsAuthenticated)
            {
                UnityEngine.Debug.Log("TryShow GooglePlayGames achievements: authenticated, trying to show");
                GoogleGamesPlugin.ShowAchievements();
            }
            else
            {
                UnityEngine.Debug.Log("TryShow GooglePlayGames achievements: non-authenticated, force login");
                // Achievements are shown only if this forced login succeeds; loginCallback is
                // invoked on this path only, never when already authenticated.
                ForceLogin((success, granted) =>
                {
                    UnityEngine.Debug.LogFormat("TryShow GooglePlayGames achievements: login callback, {0}, {1}", success, granted);

                    if (success)
                    {
                        GoogleGamesPlugin.ShowAchievements();
                    }

                    if (loginCallback != null)
                    {
                        loginCallback(success, granted);
                    }
                });
            }
        }

        public void UnlockAchievement(string id)
        {
            UnityEngine.Debug.Log("Unlock GooglePlayGames achievements: try to unlock");

            // Calls before login are dropped without recording the id, so the same id can still be
            // reported after a later login.
            if (!IsAuthenticated)
            {
                UnityEngine.Debug.Log("Unlock GooglePlayGames achievements: non-authenticated");
                return;
            }

            if (_unlockedAchievements.Contains(id))
            {
                return;
            }

            // Recorded before the report is dispatched, so repeated calls while it waits in the
            // main thread queue don't queue it again.
            _unlockedAchievements.Add(id);

            // DispatchOrEnqueue runs the report at once when called on the main thread and queues
            // it otherwise.
            AppModel.MainThread
                .DispatchOrEnqueue("SocialManager_GooglePlayGamesManager_ReportAchievement", () =>
                {
                    UnityEngine.Debug.LogFormat("Unlock GooglePlay achievement: [AchievementKey={0}]", id);
                    Log.InfoFormat("Unlock GooglePlay achievement: [AchievementKey={0}]", id);
                    GoogleGamesPlugin.UnlockAchievement(id);
                });
        }

        public void Clear()
        {
            lock (_unlockedAchievements)
            {
                _unlockedAchievements.Clear();
            }
        }

        #endregion




        #region android

        private void OnLogout()
        {
            // Emptying the list lets each achievement be reported again after the next login.
            Clear();
            IsAuthenticated = false;
        }

        #endregion




        #region social logic callbacks managment

        private void InternalLogoutCallback()
        {
            UnityEngine.Debug.Log("GooglePlayGames logount via native UI");
            OnLogout();
        }

        private void LoginCallback(bool success, bool granted)
        {
            // Every failure sets IsAuthenticated false; granted only chooses which message is
            // logged.
            if (success)
            {
                UnityEngine.Debug.LogFormat("GooglePlayGames auth success: [UserName={0}]", GoogleGamesPlugin.AccountName);
                IsAuthenticated = true;
            }
            else if (!granted)
            {
                UnityEngine.Debug.Log("GooglePlayGames auth failed! Not granted!");
                IsAuthenticated = false;
            }
            else
            {
                UnityEngine.Debug.Log("GooglePlayGames auth failed!");
                IsAuthenticated = false;
            }
        }

        #endregion
    }
}
