/*
 * Reports how the app was opened from push notifications and opens URLs, adding forum credentials
 * for forum links. Open-reason codes from the native helper become action ids. TrackNotifications
 * then sends all stored notifications in one LogNotificationClientActionsCmd, removing them on
 * success and writing the action id back on error. _notificationSending keeps a second send from
 * starting before the first finishes. EventAnalytics turns game commands into events logged on the
 * main thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Login;
using Assets.Model.Base.Gameplay.Tracking;
using Assets.Model.Base.Network.AuthServer;
using Assets.Model.Base.Network.GameServer;
using Assets.Plugins.Runtime.Library.Extensions;
using Json;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Assets.Model.Base.Common.Analytics {
	public class AnalyticsManager {
		private const string ForumPathPart = "/forum/";

		/// <summary>
		/// Codes returned by GetOpenReason; any other value is logged as unknown.
		/// </summary>
		private const int OpenFromTray = 0;
		private const int OpenFromIcon = 1;
		private const int OpenFromNotification = 2;

		private static readonly ILog Log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// Gap after the last notification beyond which an icon or tray open keeps the stored
		/// action id unchanged (see CheckTimeout).
		/// </summary>
		private static readonly TimeSpan NotificationTimeout = TimeSpan.FromMinutes(30);
		private static readonly DateTime Date1970 = new DateTime(1970, 1, 1);

		/// <summary>
		/// Set before a send and cleared by the command's IfFinished callback; volatile so that
		/// write is seen by later calls.
		/// </summary>
		private volatile bool _notificationSending;

		public void LogScreen(string screen) {
		}

		public void LogEvent(string category, string action, string label = null, long count = 0) {
		}

		/// <summary>
		/// Handles resuming an existing session: isNewGame is false, so
		/// NotificationTrackingDisabled can suppress tracking; errors are logged, not thrown.
		/// </summary>
		public void TrackNotificationAtMomemt() {
			try
			{
				switch (Dependencies.Notifications.NotificationsNativeHelper.GetOpenReason())
				{
					case OpenFromIcon:
						TrackNotifications(PushNotificationClientActionId.OpenAfterIconClick, false);
						break;
					case OpenFromTray:
						TrackNotifications(PushNotificationClientActionId.OpenAfterTrayClick, false);
						break;
					case OpenFromNotification:
						TrackNotifications(PushNotificationClientActionId.OpenAfterNotificationClick, false);
						break;
					default:
						Log.Error("Unknown open reason");
						break;
				}
			} catch (Exception e) {
				Log.Error(e);
			}
		}

		/// <summary>
		/// Handles a cold start: any reason but a notification click counts as an icon launch, and
		/// the feature flag is not checked.
		/// </summary>
		public void TrackNotificationAtLaunch() {
			try
			{
				var actionId = Dependencies.Notifications.NotificationsNativeHelper.GetOpenReason() == OpenFromNotification
					               ? PushNotificationClientActionId.LaunchAfterNotificationClick
					               : PushNotificationClientActionId.LaunchAfterIconClick;

				TrackNotifications(actionId, true);
			} catch (Exception e) {
				Log.Error(e);
			}
		}

		private void TrackNotifications(PushNotificationClientActionId actionId, bool isNewGame) {
			if (_notificationSending)
				return;

			// Nothing is sent while the app is inactive; the feature flag applies only to resumes.
			if(!AppModel.IsActive || (!isNewGame && AppModel.Settings.Features != null && AppModel.Settings.Features.NotificationTrackingDisabled))
				return;

			// The current action id is stored unless CheckTimeout reports an icon or tray open
			// more than 30 minutes after the last notification.
			if(!CheckTimeout(actionId))
				Dependencies.Notifications.NotificationsNativeHelper.ChangeLastActionId(actionId);

			var notifications = GetAllNotification();
			if(notifications == null || notifications.Count == 0)
				return;

			_notificationSending = true;
			new LogNotificationClientActionsCmd(notifications)
				.IfOk(cmd => Dependencies.Notifications.NotificationsNativeHelper.RemoveNotifications())
				.IfError(cmd => Dependencies.Notifications.NotificationsNativeHelper.ChangeLastActionId(actionId))
				.IfFinished(cmd => _notificationSending = false)
				.Execute();
		}

		/// <summary>
		/// Returns null when there is no JSON or it does not parse; entries that fail to parse are
		/// skipped with a warning.
		/// </summary>
		private static List<LogNotificationClientActionCmd.Input> GetAllNotification() {
			var json = Dependencies.Notifications.NotificationsNativeHelper.GetAllNotificationsJson();
			if(string.IsNullOrEmpty(json))
				return null;

			var notificationsData = GetNotifications(json);
			if(notificationsData == null)
				return null;

			var notifications = new List<LogNotificationClientActionCmd.Input>();
			foreach (var notificationData in notificationsData) {
				if(notificationData == null) {
					Log.Warn("Error at parsing notification data");
					continue;
				}

				// ReceivingTime is set only for local notifications with a positive timestamp in
				// milliseconds since 1970, e.g. 90000 gives 1970-01-01 00:01:30; otherwise null.
				notifications.Add(new LogNotificationClientActionCmd.Input {
					ClientStatus = (PushNotificationClientActionId)notificationData.ActionId,
					IsLocal = notificationData.IsLocal,
					PushNotificationTypeId = notificationData.TypeId,
					ReceivingTime = notificationData.IsLocal && notificationData.ReceivingDate > 0
						                ? Date1970 + TimeSpan.FromMilliseconds((double)notificationData.ReceivingDate)
						                : (DateTime?)null,
					CampaignId = notificationData.CampaignId
				});
			}

			return notifications;
		}

		/// <summary>
		/// True only for icon launch, icon open or tray open when the stored last date parses and
		/// is over 30 minutes before server UTC now, e.g. 10:00 vs 10:45; any failure gives false.
		/// </summary>
		private static bool CheckTimeout(PushNotificationClientActionId actionId) {
			try
			{
				if(actionId != PushNotificationClientActionId.LaunchAfterIconClick
				   && actionId != PushNotificationClientActionId.OpenAfterIconClick
				   && actionId != PushNotificationClientActionId.OpenAfterTrayClick)
					return false;

				var dateStr = Dependencies.Notifications.NotificationsNativeHelper.GetLastNotificationDate();
				if(string.IsNullOrEmpty(dateStr))
					return false;

				var lastDate = JsonMain.FromJsonStr<DateTime>(dateStr);
				if(lastDate == default(DateTime))
					return false;

				return AppModel.ServerTime.UtcNow - lastDate > NotificationTimeout;
			}
			catch (Exception e)
			{
				Log.Error(e);
				return false;
			}
		}

		/// <summary>
		/// The JSON is a list of strings, each a NotificationData JSON; Select is lazy, so entries
		/// parse while the caller iterates.
		/// </summary>
		private static IEnumerable<NotificationData> GetNotifications(string json) {
			var list = JsonMain.FromJsonStr<List<string>>(json); 			
			return list?.Select(str => JsonMain.FromJsonStr<NotificationData>(str));
		}

		private static long GetTimeAtMillis() {
			using (var unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			using (var activityObject = unityClass.GetStatic<AndroidJavaObject>("currentActivity"))
				return activityObject.Call<long>("GetCurrentTimeAtMillis");
		}

		/// <summary>
		/// Non-forum URLs open directly. Forum URLs wait for GetForumKeyCmd: on success a/forum/b
		/// becomes a/forum/b?socialId=S&amp;forumKey=K; on error the plain URL opens.
		/// </summary>
		public static void OpenUrl(string url) {
			if(!url.Contains(ForumPathPart)) {
				Application.OpenURL(url);
				return;
			}

			var userSocialId = string.Empty;
			var forumKey = string.Empty;			

			using (var user = AppModel.ReadUserOrUseCurrent()) {
				userSocialId = user.RawSocialData.SocialId;
			}

			new GetForumKeyCmd().IfOk(cmd => {
				forumKey = ((GetForumKeyCmd)cmd).Response.Dto.ForumKey;
				url = string.Format("{0}?socialId={1}&forumKey={2}", url, userSocialId, forumKey);
				Application.OpenURL(url);
			}).IfError(cmd => Application.OpenURL(url)).Execute();
		}

	}

	/// <summary>
	/// Maps a game command to an event: category from cmd.Category (None skips it), action from the
	/// runtime class name, and a quest id value only for CloseQuestCmd.
	/// </summary>
	public static class EventAnalytics {
		public static void LogEvent<TRequest, TResponse>(
			this AnalyticsManager manager,
			BaseGameCmd<TRequest, TResponse> cmd) 
				where TRequest : GameRequest where TResponse : GameResponse, new()
		{
			if (cmd.Category == EventCategory.None)
				return;

			var category = cmd.Category.ToString();
			var action = cmd.GetType().Name;

			var label = string.Empty;
			long value = 0;
			
			if (cmd is Gameplay.Quests.CloseQuestCmd) {
				var castedCmd = cmd as Gameplay.Quests.CloseQuestCmd;
				label = "<quest id>";
				value = castedCmd.Request.Value.QuestId;
			}

			AppModel.MainThread.DispatchOrEnqueue("EventAnalytics.LogEvent", () => {
				manager.LogEvent(category, action, label, value);
			});
		}
	}
}
