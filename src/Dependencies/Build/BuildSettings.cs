namespace Assets.Dependencies.Build
{
    /// <summary>
    /// The build's configuration and its list of auth servers. The host sets both before the game
    /// starts (the server addresses come from there, never from code); the platform pairs of
    /// BuildConfig are read for the platform compiled for.
    /// </summary>
    public static class BuildSettings
    {
        public static BuildConfig CurrentConfig = new BuildConfig
        {
            Name = "Release",
            ClientVersion = "1.0"
        };

        public static AuthServers AuthServers = new AuthServers();

        public static int ApplicationId
        {
            get { return CurrentConfig.ApplicationId; }
        }

        public static string ClientVersion
        {
            get { return CurrentConfig.ClientVersion; }
        }

        public static string FacebookAppId
        {
            get { return CurrentConfig.FacebookAppId; }
        }

        public static string KayakoUrl
        {
            get { return CurrentConfig.KayakoUrl; }
        }

        public static string KayakoApiKey
        {
            get { return CurrentConfig.KayakoApiKey; }
        }

        public static string KayakoSecretKey
        {
            get { return CurrentConfig.KayakoSecretKey; }
        }

        /// <summary>
        /// One of BuildTypes.
        /// </summary>
        public static int AdjustBuildType
        {
            get { return CurrentConfig.TargetBuildType; }
        }

        public static bool IsSandboxModeEnabled
        {
            get { return CurrentConfig.AdjustSandbox; }
        }

        public static bool IsAmazon
        {
            get { return CurrentConfig.TargetBuildType == BuildTypes.Amazon; }
        }

#if UNITY_IPHONE
        public static string BundleIdentifier
        {
            get { return CurrentConfig.IosBundleIdentifier; }
        }

        public static string UpdateUrl
        {
            get { return CurrentConfig.UpdateUrlIos; }
        }

        public static string ForumUrl
        {
            get { return CurrentConfig.ForumUrlIos; }
        }
#else
        public static string BundleIdentifier
        {
            get { return CurrentConfig.AndroidBundleIdentifier; }
        }

        public static string UpdateUrl
        {
            get { return CurrentConfig.UpdateUrlAndroid; }
        }

        public static string ForumUrl
        {
            get { return CurrentConfig.ForumUrlAndroid; }
        }
#endif

        /// <summary>
        /// The address of the selected auth server; overrideCurrentUrl first moves the selection
        /// on to the next server of the list (after the current one could not be reached).
        /// </summary>
        public static string GetCurrentServerUrl(bool overrideCurrentUrl = false)
        {
            if (overrideCurrentUrl && AuthServers.ServersCount > 1)
            {
                AuthServers.CurrentIndex = (AuthServers.CurrentIndex + 1) % AuthServers.ServersCount;
            }
            return AuthServers.Url;
        }
    }
}
