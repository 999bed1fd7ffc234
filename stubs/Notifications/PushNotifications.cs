// Stand-in for the push notifications device plug-in (Assets.Dependencies.Notifications). Off a
// device no push token is issued and no notification arrives, so the callbacks are kept but never
// called.
using System;

namespace Assets.Dependencies.Notifications
{
    public static class PushNotifications
    {
        public static Action<string> RegisteredCallback { get; private set; }
        public static Action NotificationLoadedCallback { get; private set; }
        public static bool IsTokenRequested { get; private set; }

        public static void AddRegisteredCallback(Action<string> callback)
        {
            RegisteredCallback += callback;
        }

        public static void AddNotificationLoadeCallback(Action callback)
        {
            NotificationLoadedCallback += callback;
        }

        public static void RegisterNotificationToken()
        {
            IsTokenRequested = true;
        }
    }
}
