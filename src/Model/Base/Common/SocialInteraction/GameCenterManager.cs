/*
 * Signs the local user in to Game Center and reports achievement progress through Unity's Social
 * API. IsAvailable is fixed to false, so IsAuthenticated is false as well and every public method
 * returns before any platform call. When enabled, ReportAchievementProgress caches the last value
 * sent for each achievement to skip repeats, and hands the reports to the main thread. A report
 * that fails removes its cached value, so that value is sent again next time. OnAuthFinish sends
 * the name and Game Center id to the server when they differ from the stored user.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Gameplay.SectorScene;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;

namespace Assets.Model.Base.Common.SocialInteraction
{
    public class GameCenterManager
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Last progress value sent for each achievement id. Every access locks this dictionary,
        /// because report callbacks change it later.
        /// </summary>
        private readonly Dictionary<string, int> _achievementsCache = new Dictionary<string, int>();

        #region Properties

        public string UserName
        {
            get
            {
                return IsAuthenticated ? Social.localUser.userName : null;
            }
        }

        public string UserId
        {
            get
            {
                return IsAuthenticated ? Social.localUser.id : null;
            }
        }

        private static bool IsAvailable
        {
            get
            {
                return false;
            }
        }

        private static bool IsAuthenticated
        {
            get
            {
                return IsAvailable && Social.localUser.authenticated;
            }
        }
        #endregion

        public void TryLogin()
        {
            if (!IsAvailable || IsAuthenticated)
            {
                return;
            }

            // Game Center's own completion banner is turned on before sign-in.
            GameCenterPlatform.ShowDefaultAchievementCompletionBanner(true);

            try
            {
                Log.Info("TryLogin: request authentication");
                Social.localUser.Authenticate(OnAuthFinish);
            }
            catch (Exception ex)
            {
                Log.Error("Error during GC login", ex);
            }
        }

        public void Clear()
        {
            lock (_achievementsCache)
            {
                _achievementsCache.Clear();
            }
        }

        public bool TryShowAchievements()
        {
            if (IsAuthenticated)
            {
                Social.ShowAchievementsUI();
            }
            // Returns whether the achievements UI could be shown.
            return IsAuthenticated;
        }

        public void UnlockAchievement(string id)
        {
            // Unlocking is reported as progress 100.
            ReportAchievementProgress(new Dictionary<string, int>() { { id, 100 } });
        }

        public void ReportAchievementProgress(Dictionary<string, int> progressByAchievementDictionary)
        {
            if (!IsAuthenticated)
            {
                return;
            }

            if (progressByAchievementDictionary == null || progressByAchievementDictionary.Count == 0)
            {
                return;
            }

            // Entries whose value equals the cached one are removed from the caller's dictionary,
            // which is changed in place, and the rest overwrite the cache. Example: cache {a:50}
            // with input {a:50, b:100} leaves input {b:100} and cache {a:50, b:100}.
            lock (_achievementsCache)
            {
                foreach (var item in _achievementsCache)
                {
                    int value;
                    if (progressByAchievementDictionary.TryGetValue(item.Key, out value) && value == item.Value)
                    {
                        progressByAchievementDictionary.Remove(item.Key);
                    }
                }
                foreach (var item in progressByAchievementDictionary)
                {
                    _achievementsCache[item.Key] = item.Value;
                }
            }

            // Nothing new is left to send when every value matched the cache.
            if (progressByAchievementDictionary.Count == 0)
            {
                return;
            }

            // Reporting is handed to AppModel.MainThread under a named key.
            AppModel.MainThread.DispatchOrEnqueue("SocialManager_GameCenterManager_ReportAchievement", () =>
                {
                    foreach (var progressByAchievement in progressByAchievementDictionary)
                    {
                        Social.ReportProgress(progressByAchievement.Key, progressByAchievement.Value, success =>
                        {
                            if (success) return;

                            Log.WarnFormat("Achievement reporting failed: [AchievementKey={0}] [Progress={1}]", progressByAchievement.Key, progressByAchievement.Value);
                            
                            lock (_achievementsCache)
                            {
                                // Dropping the cached value lets the same progress be sent again
                                // on the next call.
                                _achievementsCache.Remove(progressByAchievement.Key);
                            }
                        });
                    }
                });
        }

        #region Private Methods

        void OnAuthFinish(bool success)
        {
            // Must run on the main thread.
            AppModel.MainThread.CheckCurrent();
            
            Log.InfoFormat("OnAuthFinish: [success={0}][GC_UserId={1}][GC_UserName={2}]", success, UserId, UserName);
            if (AppModel.IsActive)
            {
                using (var user = AppModel.ReadUser())
                {
                    // A SetPlayerInfoCmd is sent only when the stored full name or Game Center id
                    // differs from the current one.
                    if (user.RawSocialData.FullName != AppModel.Social.GetName() || user.RawSocialData.GameCenterIdMobile != UserId)
                    {
                        new SetPlayerInfoCmd(AppModel.Social.GetName(), UserId).Execute();
                    }
                }
            }
        }

        #endregion  
    }
}
