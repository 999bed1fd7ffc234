/*
 * Serves as the static entry point of the game model. It owns one instance of each manager, the
 * current user wrapper, the background user thread and an optional resident user context, and it
 * drives their lifecycle. Callers run Init, then InitUser with the loaded user, then Start.
 * Suspend and Resume toggle the user thread, and Stop tears down the thread, pending commands,
 * event queues and user data, leaving both fields null so that InitUser and Start can run again.
 * User data is reached only through read or edit contexts built over the shared wrapper.
 */
using System.Collections.Generic;
using System.Reflection;
using Assets.Model.Base.Common.Advertising;
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Common.Blocker;
using Assets.Model.Base.Common.CrossPromo;
using Assets.Model.Base.Common.Debugging;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Common.Loyalty;
using Assets.Model.Base.Common.Notification;
using Assets.Model.Base.Common.Notifications;
using Assets.Model.Base.Common.Settings;
using Assets.Model.Base.Common.SocialInteraction;
using Assets.Model.Base.Common.Threads;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Alliances;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Chat;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.Model.Base.Gameplay.Locations.Wonder;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Payments;
using Assets.Model.Base.Gameplay.Quests.GlobalMissions;
using Assets.Model.Base.Gameplay.Quests.DailyEvents;
using Assets.Model.Base.Gameplay.Ratings;
using Assets.Model.Base.Gameplay.Triggers;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.Model.Base.Network.GameServer;
using Assets.Model.Base.Network.GameServer.Managers;
using UnityEngine;
using Assets.ViewModel.Base.Controls.MainScene;

namespace Assets.Model.Base
{
	public static class AppModel
	{
		private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		public static readonly UserEditCmdQueue UserEditCmdQueue = new UserEditCmdQueue();
		public static readonly EventNoExcept UserCreated = new EventNoExcept(null);
		/// <summary>
		/// Raised on every assignment to ResidentUserContext, including assignments of null.
		/// </summary>
		public static UserEvent OnResidentUserContextChanged = new UserEvent("OnResidentUserContextChanged");
        public static readonly MainThreadManager MainThread = new MainThreadManager();
        public static readonly ErrorManager Errors = new ErrorManager();
        public static readonly SettingsManager Settings = new SettingsManager();
		public static readonly DebugManager Debug = new DebugManager();
		public static readonly SocialManager Social = new SocialManager();
		public static readonly AdvertisingManager Advertising = new AdvertisingManager();
		public static readonly AnalyticsManager Analytics = new AnalyticsManager();
		public static readonly BlockerManager Blocker = new BlockerManager();
        public static readonly NotificationsManager Notifications = new NotificationsManager();
        public static readonly ServerTimeManager ServerTime = new ServerTimeManager();
        public static readonly RequestResponseManager ServerRequestResponse = new RequestResponseManager();
        public static readonly AllianceRequestResponseManager ServerAllianceRequestResponse = new AllianceRequestResponseManager();
        public static readonly LocalNotificationsManager LocalNotifications = new LocalNotificationsManager();
        public static readonly PaymentsManager Payments = new PaymentsManager();
		public static readonly UserNoteManager UserNotes = new UserNoteManager();
        public static readonly LocationNoteManager LocationNotes = new LocationNoteManager();
        public static readonly AllianceNoteManager AllianceNotes = new AllianceNoteManager();
		public static readonly MapManager Map = new MapManager();
        public static readonly RatingManager Ratings = new RatingManager();
        public static readonly AllianceMemberRankManager AllianceMemberRank = new AllianceMemberRankManager();
        public static readonly GlobalMissionManager GlobalMissions = new GlobalMissionManager();
        public static readonly ChatManager Chat = new ChatManager();
        public static readonly DailyEventManager DailyEvents = new DailyEventManager();
        public static readonly LoyaltyManager LoyaltyManager = new LoyaltyManager();
        public static readonly IapPackageManager IapManager = new IapPackageManager();
        public static readonly WonderManager WonderManager = new WonderManager();
        public static readonly TriggerManager Triggers = new TriggerManager();
	    public static readonly CrossPromoManager CrossPromos = new CrossPromoManager();

		public static bool IsActive
		{
			// True only after InitUser has stored a wrapper that holds a user; after Stop it
			// becomes false.
			get { return _userWrapper != null && _userWrapper.User != null; }
		}

		/// <summary>
		/// Set by InitUser. ResetUser does not clear it, so after Stop it still holds the last
		/// user's id until the next InitUser.
		/// </summary>
		public static long UserId { get; private set; }

		public static UserReadContext ResidentUserContext
		{
			// When no resident context is held, this falls back to UserReadContext.Current.
			get { return _residentUserContext ?? UserReadContext.Current; }
			set
			{
				// The held context is disposed only when null is assigned. Assigning a new
				// non-null value replaces the field without disposing the previous context.
				if (value == null && _residentUserContext != null)
					_residentUserContext.Dispose();
				_residentUserContext = value;
                OnResidentUserContextChanged.Enqueue();
			}
		}

		public static bool BackgroundGameCmdAllowed
		{
			get
			{
				// Reads false before Start and after Stop, because no user thread exists then.
				return _userThread != null && _userThread.BackgroundGameCmdAllowed;
			}
			set
			{
				// Writes made while no user thread exists are dropped, and the next Start creates
				// a fresh thread.
				if (_userThread != null)
					_userThread.BackgroundGameCmdAllowed = value;
			}
		}
		
		public static bool IsMineSector
		{
			// True when no resident context is held or the held one is not resident. The check
			// reads the field directly, so the UserReadContext.Current fallback used by
			// ResidentUserContext plays no part here.
			get { return _residentUserContext == null || !_residentUserContext.IsResident; }
		}

		static AppModel()
		{
            // Runs before the first use of any AppModel member.
            AotFixes.Init();
		}

		public static void Init()
		{
			// Settings.Refresh runs after Social.Init, so the refresh happens with social set up.
			Settings.Init();
			Social.Init();
			Settings.Refresh();
		}

		/// <summary>
		/// Each context factory passes the shared wrapper to a new context, and the caller must
		/// dispose what it gets, as NormalizeUser does with using. The OrUseCurrent variants pass
		/// true as the second argument and the Try variants pass true as the third.
		/// </summary>
		public static UserReadContext ReadUser()
		{
			return new UserReadContext(_userWrapper, false, false);
		}

		public static UserEditContext EditUser()
		{
			return new UserEditContext(_userWrapper, false, false);
		}

		public static UserReadContext ReadUserOrUseCurrent()
		{
			return new UserReadContext(_userWrapper, true, false);
		}

		public static UserEditContext EditUserOrUseCurrent()
		{
			return new UserEditContext(_userWrapper, true, false);
		}

		public static UserReadContext TryReadUser()
		{
			var context = new UserReadContext(_userWrapper, false, true);
			// If the context did not open, it is disposed here and null is returned, so callers of
			// the Try methods must check for null.
			if (context.ContextOpened)
				return context;
			context.Dispose();
			return null;
		}

		public static UserEditContext TryEditUser()
		{
			var context = new UserEditContext(_userWrapper, false, true);
			if (context.ContextOpened)
				return context;
			context.Dispose();
			return null;
		}

		public static void InitUser(Gameplay.Users.User user, List<long> friendIds)
		{
			MainThread.CheckCurrent();
			// A second InitUser without an intervening Stop throws, because only ResetUser clears
			// the wrapper.
			if (_userWrapper != null)
				throw new System.InvalidOperationException("User is already initialized in AppModel");
			UserId = user.Id;
			_userWrapper = new UserWrapper(user, friendIds, false);
			if(user.SocialData == null)
                Log.DebugFormat("Initialized user: id {0} (no social data)", user.Id);
			else
                Log.DebugFormat("Initialized user: id {0} / {1} / '{2}'", user.Id, user.SocialData.SocialId, user.SocialData.FullName);
            // The depositor flag is true when the user's stats list at least one deposit; for
            // example, 2 recorded deposits report true and 0 report false.
            Advertising.ReportIsDepositor(user.GameData.StatsData.Deposits.Count > 0);
			if (UserCreated != null)
                UserCreated.Enqueue();
		}

		public static void Start()
		{
			MainThread.CheckCurrent();
			// Start requires InitUser first and throws if the thread already exists, so the order
			// InitUser, Start, Stop must be kept.
			if (_userWrapper == null)
				throw new System.InvalidOperationException("User must be initialized before starting model");
			if (_userThread != null)
				throw new System.InvalidOperationException("Model is already started");
			_userThread = new UserThread();
			Log.Info("Started");
		}

		public static void Suspend()
		{
			MainThread.CheckCurrent();
			// Suspend and Resume do nothing before Start or after Stop.
			if (_userThread == null)
				return;
			_userThread.Suspended = true;
			Log.Debug("Suspended");
		}

		public static void Resume()
		{
			MainThread.CheckCurrent();
			if (_userThread == null)
				return;
			_userThread.Suspended = false;
			// The depositor flag and settings are refreshed on every resume.
			Advertising.ReportIsDepositor(_userWrapper.Stats.Deposits.Count > 0);
			Settings.Refresh();
			Log.Debug("Resumed");
		}

		public static void Stop()
		{
			MainThread.CheckCurrent();
			Log.Info("Stopping...");
			// The thread is disposed before commands are aborted.
			if (_userThread != null)
			{
				_userThread.Dispose();
				_userThread = null;
			}
			GameCmdCoordinator.AbortCommands();
			// The aborted commands never finish, so none of them holds the edit queue any more.
			UserEditCmdQueue.CancelPendingCommands();
            // Both main-thread event queues are emptied before ResetUser runs, so events already
            // queued for the old user are dropped. The change event that ResetUser then enqueues
            // by clearing ResidentUserContext stays queued.
            MainThread.UserEventQueue.Reset();
            MainThread.EventQueue.Reset();
			ResetUser();
			Log.Info("Stopped");
		}

		public static void NormalizeUser()
		{
			// The context is disposed when the using block ends, even if Normalize throws.
			using (var context = EditUserOrUseCurrent())
			{
				Gameplay.Normalization.Normalizer.Normalize(context);
			}
		}

		private static void ResetUser()
		{
			MainThread.CheckCurrent();
			// Stop calls this even when no user was initialized, so a missing wrapper simply
			// returns.
			if (_userWrapper == null)
				return;
			_userWrapper = null;
			// Goes through the property setter, so a held resident context is disposed and
			// OnResidentUserContextChanged is enqueued.
			ResidentUserContext = null;
			UserNotes.Clear();
			AllianceNotes.Clear();
            LocationNotes.Clear();
            Ratings.Clear();
            Map.Clear();
            Chat.Clear();
            Social.Clear();
            LocalNotifications.Clear();
		}

		/// <summary>
		/// Null until InitUser and again after Stop.
		/// </summary>
		private static UserWrapper _userWrapper;
		/// <summary>
		/// Non-null only between Start and Stop.
		/// </summary>
		private static UserThread _userThread;
		/// <summary>
		/// When null, ResidentUserContext falls back to UserReadContext.Current and IsMineSector
		/// reads true.
		/// </summary>
		private static UserReadContext _residentUserContext;
	}
}
