// Stand-in for the Adjust SDK's Adjust (com.adjust.sdk): keeps the config it is started with and
// the events it is given, and logs them to the console; sends nothing.
using System;
using System.Collections.Generic;

namespace com.adjust.sdk
{
    public static class Adjust
    {
        public static AdjustConfig Config { get; private set; }

        /// <summary>
        /// Events tracked since start, oldest first.
        /// </summary>
        public static readonly List<AdjustEvent> TrackedEvents = new List<AdjustEvent>();

        public static void start(AdjustConfig config)
        {
            Config = config;
            Console.WriteLine("[Adjust] start: {0}", config);
        }

        public static void trackEvent(AdjustEvent adjustEvent)
        {
            lock (TrackedEvents)
            {
                TrackedEvents.Add(adjustEvent);
            }
            Console.WriteLine("[Adjust] event: {0}", adjustEvent.EventToken);
        }
    }
}
