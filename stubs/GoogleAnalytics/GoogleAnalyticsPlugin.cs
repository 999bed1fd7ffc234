// Stand-in for the Google Analytics device plug-in (Assets.Dependencies.Advertising), which sets up
// the tracker that GoogleAnalyticsV3 hands out.
namespace Assets.Dependencies.Advertising
{
    public static class GoogleAnalyticsPlugin
    {
        public static bool IsInitialized { get; private set; }

        public static void Init()
        {
            IsInitialized = true;
        }
    }
}
