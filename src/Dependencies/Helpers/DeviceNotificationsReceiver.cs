/*
 * Relays callbacks named by string to subscribers, and each callback writes a log line before it
 * forwards its value. The advertising-id callback drops null or empty ids, while the install-info
 * callback passes any value on, null included. The public Action fields are the subscription
 * points, and a callback with no subscriber only logs.
 */
using System;
using Assets.Model.Base.Common.Logging;
using UnityEngine;

namespace Assets.Dependencies.Helpers
{
	/// <summary>
	/// Receives device notifications.
	/// </summary>
	public class DeviceNotificationsReceiver : MonoBehaviour
	{
	    private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        
        #region Callbacks.
	    /// <summary>
	    /// Advertising Id callback.
	    /// </summary>
        /// <param name="advertisindId">Advertising id.</param>
        public void OnAdvertisingInfoReceived(string advertisindId)
        {
			// The null-coalescing fallback keeps a missing value readable in the log, so logging
			// happens even for input that is dropped next.
			Log.InfoFormat ("Advertising Id received {0}", advertisindId ?? "<NULL>");

            // Null or empty ids stop here, so subscribers only ever receive a non-empty
            // advertising id.
            if (string.IsNullOrEmpty(advertisindId))
                return;

            // The field is checked because invoking a null delegate would throw when nobody has
            // subscribed.
            if (AdvertisingInfoReceived != null)
                AdvertisingInfoReceived(advertisindId);
        }
	    
	    /// <summary>
        /// Install Id callback.
	    /// </summary>
        /// <param name="installInfo">Install info.</param>
        public void OnInstallInfoReceived(string installInfo)
        {
			Log.InfoFormat ("Install info received {0}", installInfo ?? "<NULL>");

            // Unlike the advertising callback, there is no emptiness check, so subscribers must
            // cope with null or empty install info.
            if (InstallInfoReceived != null)
                InstallInfoReceived(installInfo);
        }
        #endregion


        #region Public fields.
        /// <summary>
        /// Represents method for AdvertisingInfoReceived event.
        /// </summary>
        public Action<string> AdvertisingInfoReceived;

        /// <summary>
        /// Represents method for InstallInfoReceived event.
        /// </summary>
	    public Action<string> InstallInfoReceived;
        #endregion
    }
}
