/*
 * Opens native SMS and mail composers on Android by calling OpenSMSClient or OpenMailClient on the
 * current Unity player activity. Each request is then logged at warning level.
 */
using System.Reflection;
using Assets.Model.Base.Common.Logging;
using UnityEngine;

namespace Assets.Dependencies.Virality
{
    public static class ViralityPlugin
    {
        #region Constants

        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        
        #endregion

        #region Public

        public static void OpenNativeSMSClient(string message)
        {
            // Each method fetches its own activity reference and disposes it after the call. If
            // the Java call throws, the log line is not reached.
            using (var playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (var activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                activity.Call("OpenSMSClient", message);
            }

            Log.WarnFormat("OpenNativeSMSClient for Android, message: {0}", message);
        }

        public static void OpenNativeMailClient(string subject, string message, string info)
        {
            using (var playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (var activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                // Only subject and message are passed to the Java method, in that order.
                activity.Call("OpenMailClient", subject, message);
            }

            // The log records the same subject and message that were sent to the activity.
            Log.WarnFormat("OpenNativeMailClient for Android, subject: {0} and message: {1}", subject, message);
        }

        #endregion
    }
}
