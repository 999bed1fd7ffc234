/*
 * Records analytics milestones and forwards them to tracking SDKs. Each public report method picks
 * an event name, decides whether it may fire only once per install, and chooses a set of service
 * flags. It then calls TrackEvent, which stores a marker key in local settings before sending to
 * the MobileAppTracking plugin, Google Analytics and Adjust. ReportGameSessionStart stamps the
 * session start from server time and chains the launch, retention and offline-return checks.
 * Day-based retention compares registration date with server time, while offline return compares
 * the local clock with a DateTime stored in settings. User ids and breadcrumbs go to Crashlytics
 * and the support view model, and off-main-thread breadcrumbs are dispatched to the main thread.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Assets.Dependencies.Advertising.MobileAppTracking;
using Assets.Dependencies.Build;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Common.Settings;
using Assets.Model.Base.Gameplay;
using Assets.ViewModel.Base;
using Fabric.Crashlytics;

namespace Assets.Model.Base.Common.Advertising
{
    /// <summary>
    /// Instance state is limited to the breadcrumb switch and SessionStartTime; the once-only
    /// markers and last launch date live in AppModel.Settings.Local, so they survive restarts.
    /// </summary>
    public class AdvertisingManager
    {
        /// <summary>
        /// These values serve both as the event name sent to trackers and as the suffix of the
        /// local settings key. They are also matched as strings against the keys of the Adjust
        /// token tables below.
        /// </summary>
        private static class AdvertisingEvents
        {
            public const string EventPrefix = "Geotopia.TrackingManager.";
            public const string BecomeDepositor = "BecomeDepositor";
            public const string GameLaunch = "GameLaunches";
            public const string ReachesFifthLevel = "ReachesFifthLevel";
            public const string ReachesTenthLevel = "ReachesTenthLevel";
            public const string DayOneRetention = "DayOneRetention";
            public const string DaySevenRetention = "DaySevenRetention";
            public const string CompleteTutorial = "CompleteTutorial";
            public const string FacebookLogin = "FacebookLogin";
            public const string DepositAttempt = "DepositAttempt";
            public const string DepositApproval = "DepositApproval";
            /// <summary>
            /// The value is spelled differently from the constant name. The value, not the name,
            /// forms the settings key and tracker name, so editing it would make the once-only
            /// marker unrecognised and the event would fire again on existing installs.
            /// </summary>
            public const string FirstAggressiveAction = "FirstAgressiveAttempt";
            public const string AccessToGlobalMap = "AccessToTheGlobalMap";
            public const string ReturnAfterTwoWeekOffline = "ReturnAfterTwoWeekOffline";
            public const string WelcomeScreen = "WelcomeScreen";
            public const string JoinOrCreateAlliance = "JoinOrCreateAlliance";
            public const string DeepLinkLaunch = "deeplinkLaunch";
            public const string ConversationShow = "ConversationShow";
            public const string FaqShow = "FaqShow";
            public const string DepositorSession = "DepositorSession";
            public const string NonDepositorSession = "NonDepositorSession";
            public const string ProductionSession = "ProductionSession";
            public const string TestSession = "TestSession";
            public const string UnknownSession = "UnknownSession";
            public const string NewRegisteredUser = "NewRegisteredUser";
        }

        /// <summary>
        /// Prepended to an event name to form its settings key, for example "AdvertisingManager." +
        /// "CompleteTutorial" gives "AdvertisingManager.CompleteTutorial".
        /// </summary>
        private const string EventKeyPrefix = "AdvertisingManager.";

        /// <summary>
        /// Adjust events for the Android build type, keyed by string literals that must equal the
        /// AdvertisingEvents values exactly. Any event whose name has no entry here is skipped by
        /// TrackAdjustEvent. Each AdjustEvent object is built once and reused on every track call.
        /// </summary>
        private readonly Dictionary<string, com.adjust.sdk.AdjustEvent> _adjustAndroidEventTokens =
            new Dictionary<string, com.adjust.sdk.AdjustEvent>
            {
                {"BecomeDepositor", new com.adjust.sdk.AdjustEvent("<ANDROID_BECOME_DEPOSITOR_TOKEN>")},
                {"CompleteTutorial", new com.adjust.sdk.AdjustEvent("<ANDROID_COMPLETE_TUTORIAL_TOKEN>")},
                {"DayOneRetention", new com.adjust.sdk.AdjustEvent("<ANDROID_DAY_ONE_RETENTION_TOKEN>")},
                {"DaySevenRetention", new com.adjust.sdk.AdjustEvent("<ANDROID_DAY_SEVEN_RETENTION_TOKEN>")},
                {"FacebookLogin", new com.adjust.sdk.AdjustEvent("<ANDROID_FACEBOOK_LOGIN_TOKEN>")},
                {"JoinOrCreateAlliance", new com.adjust.sdk.AdjustEvent("<ANDROID_JOIN_OR_CREATE_ALLIANCE_TOKEN>")},
                {"ReachesFifthLevel", new com.adjust.sdk.AdjustEvent("<ANDROID_REACHES_FIFTH_LEVEL_TOKEN>")},
                {"ReachesTenthLevel", new com.adjust.sdk.AdjustEvent("<ANDROID_REACHES_TENTH_LEVEL_TOKEN>")}
            };

        /// <summary>
        /// Same eight event names as the Android table, used when the build type is Brazil.
        /// </summary>
        private readonly Dictionary<string, com.adjust.sdk.AdjustEvent> _adjustBrazilEventTokens =
            new Dictionary<string, com.adjust.sdk.AdjustEvent>
            {
                {"BecomeDepositor", new com.adjust.sdk.AdjustEvent("<BRAZIL_BECOME_DEPOSITOR_TOKEN>")},
                {"CompleteTutorial", new com.adjust.sdk.AdjustEvent("<BRAZIL_COMPLETE_TUTORIAL_TOKEN>")},
                {"DayOneRetention", new com.adjust.sdk.AdjustEvent("<BRAZIL_DAY_ONE_RETENTION_TOKEN>")},
                {"DaySevenRetention", new com.adjust.sdk.AdjustEvent("<BRAZIL_DAY_SEVEN_RETENTION_TOKEN>")},
                {"FacebookLogin", new com.adjust.sdk.AdjustEvent("<BRAZIL_FACEBOOK_LOGIN_TOKEN>")},
                {"JoinOrCreateAlliance", new com.adjust.sdk.AdjustEvent("<BRAZIL_JOIN_OR_CREATE_ALLIANCE_TOKEN>")},
                {"ReachesFifthLevel", new com.adjust.sdk.AdjustEvent("<BRAZIL_REACHES_FIFTH_LEVEL_TOKEN>")},
                {"ReachesTenthLevel", new com.adjust.sdk.AdjustEvent("<BRAZIL_REACHES_TENTH_LEVEL_TOKEN>")}
            };

        /// <summary>
        /// Same eight event names as the Android table, used when the build type is IOS.
        /// </summary>
        private readonly Dictionary<string, com.adjust.sdk.AdjustEvent> _adjustIOSEventTokens =
            new Dictionary<string, com.adjust.sdk.AdjustEvent>
            {
                {"BecomeDepositor", new com.adjust.sdk.AdjustEvent("<IOS_BECOME_DEPOSITOR_TOKEN>")},
                {"CompleteTutorial", new com.adjust.sdk.AdjustEvent("<IOS_COMPLETE_TUTORIAL_TOKEN>")},
                {"DayOneRetention", new com.adjust.sdk.AdjustEvent("<IOS_DAY_ONE_RETENTION_TOKEN>")},
                {"DaySevenRetention", new com.adjust.sdk.AdjustEvent("<IOS_DAY_SEVEN_RETENTION_TOKEN>")},
                {"FacebookLogin", new com.adjust.sdk.AdjustEvent("<IOS_FACEBOOK_LOGIN_TOKEN>")},
                {"JoinOrCreateAlliance", new com.adjust.sdk.AdjustEvent("<IOS_JOIN_OR_CREATE_ALLIANCE_TOKEN>")},
                {"ReachesFifthLevel", new com.adjust.sdk.AdjustEvent("<IOS_REACHES_FIFTH_LEVEL_TOKEN>")},
                {"ReachesTenthLevel", new com.adjust.sdk.AdjustEvent("<IOS_REACHES_TENTH_LEVEL_TOKEN>")}
            };

        /// <summary>
        /// Each service owns one bit, so callers combine services with |. All equals 1+2+4+8+16 =
        /// 31.
        /// </summary>
        [Flags]
        private enum TrackingServices
        {
            GoogleAnalytics = 1 << 0,
            MobileAppTracker = 1 << 1,
            AppSee = 1 << 2,
            Adjust = 1 << 3,
            GameAnalytics = 1 << 4,
            All = GoogleAnalytics | MobileAppTracker | AppSee | Adjust | GameAnalytics
        }

        /// <summary>
        /// The logger is keyed by the declaring type, found through reflection at static
        /// initialisation.
        /// </summary>
        private static readonly ILog Log =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Public static map from an integer index to an Adjust app token, with three entries under
        /// keys 0, 1 and 2.
        /// </summary>
        public static readonly Dictionary<int, string> ApplicationAdjustTokens = new Dictionary<int, string>
        {
            {0, "<ADJUST_APP_TOKEN_0>"},
            {1, "<ADJUST_APP_TOKEN_1>"},
            {2, "<ADJUST_APP_TOKEN_2>"}
        };

        /// <summary>
        /// False until SetCrashlyticsBreadcrumbEnabled(true) is called. It gates only the
        /// Crashlytics log in LeaveBreadcrumb; support breadcrumbs are left regardless of this
        /// flag.
        /// </summary>
        private bool _isBreadcrumbsEnabled;

        public AdvertisingManager()
        {
        }

        /// <summary>
        /// Null until ReportGameSessionStart runs, then set to server UTC time rather than the
        /// device clock.
        /// </summary>
        public DateTime? SessionStartTime { get; private set; }

        /// <summary>
        /// The same id is used for the Crashlytics user name, the Crashlytics identifier and the
        /// support service.
        /// </summary>
        public void SetUserId(string userId)
        {
            Crashlytics.SetUserName(userId);
            Crashlytics.SetUserIdentifier(userId);
            AppViewModel.Support.SetUserId(userId);
        }

        public void SetCrashlyticsBreadcrumbEnabled(bool isEnabled)
        {
            _isBreadcrumbsEnabled = isEnabled;
        }

        public void ReportAppStart()
        {
            Log.Info("Report AppStart to advertising libs");
        }

        /// <summary>
        /// The session time is set first, then the launch event is reported, which repeats every
        /// session. The once-only day-1 and day-7 retention checks follow, and the offline check
        /// comes last because it also overwrites LastLaunchDate. Calling this twice in one session
        /// would reset that date to now, so the second call could not see the offline gap.
        /// </summary>
        public void ReportGameSessionStart()
        {
            SessionStartTime = AppModel.ServerTime.UtcNow;
            ReportGameLaunch();
            TryReportDayOneRetention();
            TryReportDaySevenRetention();
            TryReportReturnAfterTwoWeekOffline();
        }

        public void ReportAppStop()
        {
        }

        public void ReportGameLaunch()
        {
            // onlyFirst is false, so the event is sent every time; the settings marker is still
            // written on each call.
            TrackEvent(AdvertisingEvents.GameLaunch, false, TrackingServices.GoogleAnalytics);
        }

        /// <summary>
        /// Once per install; All includes Adjust, and BecomeDepositor has an entry in every token
        /// table.
        /// </summary>
        public void TryReportBecomeDepositor()
        {
            TrackEvent(AdvertisingEvents.BecomeDepositor, true, TrackingServices.All);
        }

        public void TryReportFirstAggressiveAction()
        {
            // Once-only: after the first call its settings key exists, so later calls return
            // before any dispatch.
            TrackEvent(AdvertisingEvents.FirstAggressiveAction, true,
                TrackingServices.AppSee | TrackingServices.GameAnalytics);
        }

        public void TryReportAccessToGlobalMap()
        {
            TrackEvent(AdvertisingEvents.AccessToGlobalMap, true, TrackingServices.AppSee);
        }

        public void ReportDepositAttempt()
        {
            TrackEvent(AdvertisingEvents.DepositAttempt, false, TrackingServices.AppSee);
        }

        public void ReportDepositApproval()
        {
            TrackEvent(AdvertisingEvents.DepositApproval, false,
                TrackingServices.AppSee | TrackingServices.GameAnalytics);
        }

        public void ReportIntroScreen()
        {
            TrackEvent(AdvertisingEvents.WelcomeScreen, false, TrackingServices.GoogleAnalytics);
        }

        public void ReportJoinOrCreateAlliance()
        {
            // DispatchOrEnqueue moves the tracking onto the main thread, so callers may be on any
            // thread; the string is a description passed along with the queued action.
            AppModel.MainThread.DispatchOrEnqueue("JoinOrCreateAlliance tracking", () =>
            {
                // Not once-only, so Adjust receives this event on every join or create.
                TrackEvent(AdvertisingEvents.JoinOrCreateAlliance, false,
                    TrackingServices.MobileAppTracker |
                    TrackingServices.AppSee |
                    TrackingServices.Adjust |
                    TrackingServices.GameAnalytics);
            });
        }

        public void ReportFacebookLogin()
        {
            AppModel.MainThread.DispatchOrEnqueue("Facebook login tracking", () =>
            {
                // Once-only even though it is queued: a second login finds the marker already
                // saved and returns early.
                TrackEvent(AdvertisingEvents.FacebookLogin, true,
                    TrackingServices.MobileAppTracker |
                    TrackingServices.AppSee |
                    TrackingServices.Adjust |
                    TrackingServices.GameAnalytics);
            });
        }

        public void ReportDeeplinkLaunch()
        {
            AppModel.MainThread.DispatchOrEnqueue("Deeplink tracking", () =>
            {
                TrackEvent(AdvertisingEvents.DeepLinkLaunch, false, TrackingServices.MobileAppTracker);
            });
        }

        /// <summary>
        /// Each flag value maps to its own event name, and both repeat on every call.
        /// </summary>
        public void ReportIsDepositor(bool isDepositor)
        {
            TrackEvent(
                isDepositor ? AdvertisingEvents.DepositorSession : AdvertisingEvents.NonDepositorSession,
                false,
                TrackingServices.AppSee | TrackingServices.GameAnalytics);
        }

        /// <summary>
        /// null gives UnknownSession, true gives TestSession and false gives ProductionSession.
        /// Each name has its own once-only marker, so an install first reporting null and later
        /// false fires both Unknown and Production once.
        /// </summary>
        public void ReportIsTestServer(bool? isTestServer)
        {
            TrackEvent(
                !isTestServer.HasValue
                    ? AdvertisingEvents.UnknownSession
                    : isTestServer.Value ? AdvertisingEvents.TestSession : AdvertisingEvents.ProductionSession,
                true,
                TrackingServices.AppSee);
        }

        public void ReportNewRegisteredUser()
        {
            TrackEvent(AdvertisingEvents.NewRegisteredUser, true,
                TrackingServices.AppSee | TrackingServices.GameAnalytics);
        }

        /// <summary>
        /// Exact equality only: a jump from level 4 to level 6 never reports the fifth level. Both
        /// checks are once-only and use All services.
        /// </summary>
        public void TryReportReachesLevel(int level)
        {
            if (level == 5)
            {
                TrackEvent(AdvertisingEvents.ReachesFifthLevel, true, TrackingServices.All);
            }

            if (level == 10)
            {
                TrackEvent(AdvertisingEvents.ReachesTenthLevel, true, TrackingServices.All);
            }
        }

        /// <summary>
        /// Fires only when this call happens on the calendar date exactly one day after the
        /// registration date; a call on any other day does nothing.
        /// </summary>
        public void TryReportDayOneRetention()
        {
            TrackDateRetention(AdvertisingEvents.DayOneRetention, 1);
        }

        public void TryReportDaySevenRetention()
        {
            TrackDateRetention(AdvertisingEvents.DaySevenRetention, 7);
        }

        public void TryReportCompleteTutorial()
        {
            TrackEvent(AdvertisingEvents.CompleteTutorial, true, TrackingServices.All);
        }

        /// <summary>
        /// Requires a gap of more than 14 days since the stored last launch.
        /// </summary>
        public void TryReportReturnAfterTwoWeekOffline()
        {
            TrackReturnAfterOffline(AdvertisingEvents.ReturnAfterTwoWeekOffline, 14);
        }

        public void ReportConversationShow()
        {
            TrackEvent(AdvertisingEvents.ConversationShow, false, TrackingServices.GoogleAnalytics);
        }

        public void ReportFaqShow()
        {
            TrackEvent(AdvertisingEvents.FaqShow, false, TrackingServices.GoogleAnalytics);
        }

        public void LogEvent(string eventName, Dictionary<string, string> parameters = null)
        {
        }

        /// <summary>
        /// IsCurrentUnsafe decides whether this runs synchronously. Off the main thread, the
        /// Crashlytics log and the support breadcrumb are queued as two separate actions.
        /// _isBreadcrumbsEnabled is read at call time, not when the queued action runs.
        /// </summary>
        public void LeaveBreadcrumb(string b)
        {
            if (AppModel.MainThread.IsCurrentUnsafe)
            {
                if (_isBreadcrumbsEnabled)
                {
                    Crashlytics.Log(b);
                }

                AppViewModel.Support.LeaveBradcrumb(b);
            }
            else
            {
                if (_isBreadcrumbsEnabled)
                {
                    AppModel.MainThread.DispatchOrEnqueue("Crashlytics breadcrumb", () => Crashlytics.Log(b));
                }

                AppModel.MainThread.DispatchOrEnqueue("Helpshift breadcrumb",
                    () => AppViewModel.Support.LeaveBradcrumb(b));
            }
        }

        /// <summary>
        /// Returns false only when onlyFirst is set and the key already exists; the key's presence
        /// is tested, not its value. Otherwise the marker is saved first and each flagged service
        /// is sent. For example, a second CompleteTutorial call finds
        /// "AdvertisingManager.CompleteTutorial" and returns false without dispatching.
        /// </summary>
        private bool TrackEvent(string eventName, bool onlyFirst,
            TrackingServices services = TrackingServices.All)
        {
            var localSettings = AppModel.Settings.Local;
            var eventKey = string.Format("{0}{1}", EventKeyPrefix, eventName);
            var isExist = localSettings.IsExist(eventKey);

            if (isExist && onlyFirst)
            {
                return false;
            }

            // The marker is saved before any SDK call, so it stays set even if a later send
            // throws.
            localSettings.SetString(eventKey, "true");
            localSettings.Save();

            // Each bit is tested on its own, so a combined mask reaches every service whose bit it
            // holds.
            if ((services & TrackingServices.MobileAppTracker) == TrackingServices.MobileAppTracker)
            {
                MobileAppTrackingPlugin.TrackEvent(eventName);
            }

            if ((services & TrackingServices.GoogleAnalytics) == TrackingServices.GoogleAnalytics)
            {
                // Google Analytics receives category "main" with the event name as the action.
                GoogleAnalyticsV3.getInstance()
                    .LogEvent(new EventHitBuilder().SetEventCategory("main").SetEventAction(eventName));
            }

            if ((services & TrackingServices.Adjust) == TrackingServices.Adjust)
            {
                TrackAdjustEvent(eventName);
            }

            Log.InfoFormat("Event [Name={0}] was tracked", eventName);

            return true;
        }

        /// <summary>
        /// The build type chooses the token table. An unmatched build type leaves the empty
        /// dictionary, and an event with no key in the chosen table is skipped, so nothing reaches
        /// Adjust in either case.
        /// </summary>
        private void TrackAdjustEvent(string eventName)
        {
            var tokens = new Dictionary<string, com.adjust.sdk.AdjustEvent>();

            switch (BuildSettings.AdjustBuildType)
            {
                case BuildTypes.Android:
                    tokens = _adjustAndroidEventTokens;
                    break;

                case BuildTypes.IOS:
                    tokens = _adjustIOSEventTokens;
                    break;

                case BuildTypes.Brazil:
                    tokens = _adjustBrazilEventTokens;
                    break;
            }

            if (tokens != null && tokens.ContainsKey(eventName))
            {
                com.adjust.sdk.Adjust.trackEvent(tokens[eventName]);
            }
        }

        /// <summary>
        /// Stores the last launch as the DateTime.ToBinary long of local time, written as a string.
        /// The first run stores it and returns false, and an unparsable value is replaced the same
        /// way. Otherwise the gap is measured and the date is overwritten with now, whether or not
        /// the event fired. For example, a date stored 20 days ago gives 20 &gt; 14, so the event
        /// is tracked.
        /// </summary>
        private bool TrackReturnAfterOffline(string eventName, int days)
        {
            if (string.IsNullOrEmpty(eventName) || days <= 0)
            {
                return false;
            }

            // This key has no EventKeyPrefix, so it is separate from the once-only event markers.
            const string dateKey = "LastLaunchDate";
            var localSettings = AppModel.Settings.Local;

            if (!localSettings.IsExist(dateKey))
            {
                localSettings.SetString(dateKey, DateTime.Now.ToBinary().ToString());
                localSettings.Save();

                return false;
            }

            var launchDateKey = localSettings.GetString(dateKey);
            long launchDateKeyValue;
            var isValid = long.TryParse(launchDateKey, out launchDateKeyValue);

            if (!isValid)
            {
                Log.ErrorFormat("Cannot parse DateTime long from settings\nValue: '{0}'", launchDateKey);

                localSettings.SetString(dateKey, DateTime.Now.ToBinary().ToString());
                localSettings.Save();

                return false;
            }

            var isTracked = false;
            var lastLaunchDate = DateTime.FromBinary(launchDateKeyValue);

            // TotalDays is fractional: a gap of 14.5 days passes a 14-day check, while exactly
            // 14.0 does not.
            if ((DateTime.Now - lastLaunchDate).TotalDays > days)
            {
                // Not once-only and with the default All services, so it fires again on every
                // qualifying return.
                isTracked = TrackEvent(eventName, false);
            }

            localSettings.SetString(dateKey, DateTime.Now.ToBinary().ToString());
            localSettings.Save();

            return isTracked;
        }

        /// <summary>
        /// Compares the date part of the registration time with the date of server UTC now minus
        /// days. For days = 1, a user registered on day D matches at any hour of D+1 and at no
        /// other time. Once-only through TrackEvent.
        /// </summary>
        private bool TrackDateRetention(string eventName, int days)
        {
            // The context is disposed by using, including on the early return from inside the
            // block.
            using (var ctx = AppModel.ReadUserOrUseCurrent())
            {
                var regDate = ctx.CommonData.RegistrationTime.Date;

                var currentServerDate = AppModel.ServerTime.UtcNow;
                var daysAgoDate = currentServerDate.AddDays(-days);

                if (regDate == daysAgoDate.Date)
                {
                    return TrackEvent(eventName, true, TrackingServices.All);
                }
            }

            return false;
        }
    }
}
