// Stand-in for the Google Analytics SDK's tracker GoogleAnalyticsV3 (global namespace): keeps the
// event hits it is given; sends nothing.
using System.Collections.Generic;

public class GoogleAnalyticsV3
{
    private static readonly GoogleAnalyticsV3 Instance = new GoogleAnalyticsV3();

    /// <summary>
    /// Event hits logged, oldest first.
    /// </summary>
    public readonly List<EventHitBuilder> Events = new List<EventHitBuilder>();

    public static GoogleAnalyticsV3 getInstance()
    {
        return Instance;
    }

    public void LogEvent(EventHitBuilder builder)
    {
        lock (Events)
        {
            Events.Add(builder);
        }
    }
}
