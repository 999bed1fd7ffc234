/*
 * Holds the settings for one build variant as serializable public fields with no logic. These
 * cover bundle identifiers, product name and version strings, update and forum links per platform,
 * and IDs and keys for third-party services.
 */
using System;

namespace Assets.Dependencies.Build
{
    [Serializable]
    public class BuildConfig
    {
        public string Name;

        public string IosBundleIdentifier;
        public string AndroidBundleIdentifier;
        public string ProductName;
        public string ClientVersion;
        /// <summary>
        /// Stored as a string like ClientVersion, so nothing here checks that it is numeric.
        /// </summary>
        public string ClientVersionCode;

        /// <summary>
        /// Plain integer index, and no check here ties it to any list's bounds.
        /// </summary>
        public int ServerIdx;

        public int ApplicationId;

        public string UpdateUrlAndroid;
        public string UpdateUrlIos;

        public string ForumUrlAndroid;
        public string ForumUrlIos;

        public string AppleApplicationId;
        public string AndroidBuckupKey;
        public string AndroidPushNotificationsSenderId;
        public string AndroidPlayGamesId;
        public string AppleItunesId;

        public string KayakoApiKey;
        public string KayakoSecretKey;
        public string KayakoUrl;

        public string ChartBoostAppIdAndroid;
        public string ChartBoostAppSignatureAndroid;
        public string ChartBoostAppIdIos;
        public string ChartBoostAppSignatureIos;

        public string GoogleAnalyticsCode;
        public string FacebookAppId;

        public string IosDownloadConversionId;

        public string MobileAppTrackerAdvertiserId;
        public string MobileAppTrackerConversionKey;

        /// <summary>
        /// Kept as a raw int, so any meaning of its values lives in the code that reads it.
        /// </summary>
        public int TargetBuildType;

        public bool AdjustSandbox;
    }
}
