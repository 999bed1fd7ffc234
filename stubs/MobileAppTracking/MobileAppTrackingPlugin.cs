// Stand-in for the MobileAppTracking device plug-in
// (Assets.Dependencies.Advertising.MobileAppTracking): keeps the events it is given; sends nothing.
using System.Collections.Generic;

namespace Assets.Dependencies.Advertising.MobileAppTracking
{
    public static class MobileAppTrackingPlugin
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Event names tracked, oldest first.
        /// </summary>
        public static readonly List<string> TrackedEvents = new List<string>();

        public static void Init()
        {
            IsInitialized = true;
        }

        public static void TrackEvent(string eventName)
        {
            lock (TrackedEvents)
            {
                TrackedEvents.Add(eventName);
            }
        }
    }
}
