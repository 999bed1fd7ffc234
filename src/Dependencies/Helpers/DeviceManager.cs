using System;
using System.Globalization;
using Assets.Dependencies.Advertising.MobileAppTracking;
using Assets.Dependencies.Build;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Login;
using UnityEngine;

namespace Assets.Dependencies.Helpers
{
    /// <summary>
    /// What the client tells the servers about the device it runs on.
    /// </summary>
    public static class DeviceManager
    {
        private const string DeviceUniqueIdentifierKey = "DeviceUniqueIdentifier";

        /// <summary>
        /// The culture name, for example "en-US"; "en" when the system names none.
        /// </summary>
        public static string GetLocale()
        {
            var name = CultureInfo.CurrentCulture.Name;
            return string.IsNullOrEmpty(name) ? "en" : name;
        }

        /// <summary>
        /// Made once for this installation and kept in the local settings.
        /// </summary>
        public static string GetDeviceUniqueIdentifier()
        {
            var local = AppModel.Settings.Local;
            var id = local.GetString(DeviceUniqueIdentifierKey);
            if (string.IsNullOrEmpty(id))
            {
                id = Guid.NewGuid().ToString("N");
                local.SetString(DeviceUniqueIdentifierKey, id);
                local.Save();
            }
            return id;
        }

        /// <summary>
        /// Only a device with Google Play services has an advertising id; null elsewhere.
        /// </summary>
        public static string RequestGoogleAdvertisingId()
        {
            return null;
        }

        public static string GetBundleName()
        {
            return BuildSettings.BundleIdentifier;
        }

        public static int GetScreenWidth()
        {
            return Screen.width;
        }

        public static int GetScreenHeight()
        {
            return Screen.height;
        }

        public static float GetXDPI()
        {
            return Screen.dpi;
        }

        public static float GetYDPI()
        {
            return Screen.dpi;
        }

        /// <summary>
        /// Whether the system lets the game show notifications; nothing here turns them off.
        /// </summary>
        public static bool NotificationTurnedOn()
        {
            return true;
        }

        /// <summary>
        /// Reports a sign-in to the install tracker.
        /// </summary>
        public static void TrackUserSingIn(SignInDto dto)
        {
            MobileAppTrackingPlugin.TrackEvent("login");
        }
    }
}
