/*
 * Copies text to the clipboard by calling CopyReferalLink on the current Unity Android activity,
 * passing both the text and the alert message. The copied text is then logged.
 */
using System.Reflection;
using Assets.Model.Base.Common.Logging;
using UnityEngine;

namespace Assets.Dependencies
{
    public static class ClipboardManager
    {
        #region Constants

        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        #region Public

        public static void CopyToClipboard(string text, string alertMessage)
        {
            // The class and activity references are disposed when the block exits. If the Java
            // call throws, the exception propagates and the log line is skipped.
            using (var playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (var activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                activity.Call("CopyReferalLink", text, alertMessage);
            }

            Log.InfoFormat("Copied to clipboard: [{0}]", text);
        }

        #endregion
    }
}
