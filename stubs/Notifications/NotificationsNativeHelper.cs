// Stand-in for the notifications device plug-in's native helper
// (Assets.Dependencies.Notifications), which records the notifications the device received and
// how the app was opened. Off a device none is received and the app is opened from its icon.
using Assets.Model.Base.Gameplay.Tracking;

namespace Assets.Dependencies.Notifications
{
    public static class NotificationsNativeHelper
    {
        private const int OpenFromIcon = 1;

        public static PushNotificationClientActionId? LastActionId { get; private set; }

        public static int GetOpenReason()
        {
            return OpenFromIcon;
        }

        public static void ChangeLastActionId(PushNotificationClientActionId actionId)
        {
            LastActionId = actionId;
        }

        /// <summary>
        /// The received notifications as a JSON list; null when there are none.
        /// </summary>
        public static string GetAllNotificationsJson()
        {
            return null;
        }

        public static string GetLastNotificationDate()
        {
            return null;
        }

        public static void RemoveNotifications()
        {
        }
    }
}
