using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Static wrapper over the Java class com.appsee.Appsee. Each method opens its own
/// AndroidJavaClass, calls one static Java method and disposes the reference. Any exception is
/// caught and logged, so callers never see a failure or a return value.
/// </summary>
public class Appsee: MonoBehaviour
{
	/**
	 * Starts an Appsee session with the given API key.
	 * @param apiKey	The API Key of your application, obtainable from Appsee Dashboard's SDK Setup
	 */

	public static void Start(string apiKey)
	{
		try {
			// The using block releases the class reference even when the call throws.
			using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.appsee.Appsee"))
			{
				// The Java method name must match exactly, including case.
				pluginClass.CallStatic("start", apiKey);
				Debug.Log(string.Format("APPSEE: start with key {0}", apiKey));
			}
		} catch (System.Exception ex) {
			Debug.Log(string.Format("APPSEE: start exception {0}", ex.Message));
		}
	}

	/**
	 * Ends an Appsee session.
	 */

	public static void Stop()
	{
		try {
			using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.appsee.Appsee"))
			{
				pluginClass.CallStatic("stop");
				Debug.Log(string.Format("APPSEE: stop "));
			}
		} catch (System.Exception ex) {
			Debug.Log(string.Format("APPSEE: Stop exception {0}", ex.Message));
		}
	}

	public static void StopAndUpload()
	{
		try {
			using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.appsee.Appsee"))
			{
				pluginClass.CallStatic("stopAndUpload");
				Debug.Log(string.Format("APPSEE: stopAndUpload"));
			}
		} catch (System.Exception ex) {
			Debug.Log(string.Format("APPSEE: StopAndUpload exception {0}", ex.Message));
		}
	}

	/**
	 * Pauses the Appsee session and recording
	 */

	public static void Pause()
	{
		try {
			using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.appsee.Appsee"))
			{
				pluginClass.CallStatic("pause");
				Debug.Log(string.Format("APPSEE: Pause "));
			}
		} catch (System.Exception ex) {
			Debug.Log(string.Format("APPSEE: Pause exception {0}", ex.Message));
		}
	}

	/**
	 * Resumes the Appsee session and recording after a pause
	 */
	public static void Resume()
	{
		try {
			using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.appsee.Appsee"))
			{
				pluginClass.CallStatic("resume");
				Debug.Log(string.Format("APPSEE: Resume "));
			}
		} catch (System.Exception ex) {
			Debug.Log(string.Format("APPSEE: Resume exception {0}", ex.Message));
		}
	}

	/**
	 * Adds a custom event to the session
	 * @param	eventName	The name of the event
	 */
	public static void AddEvent(string eventName)
	{
		try {
			using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.appsee.Appsee"))
			{
				pluginClass.CallStatic("addEvent", eventName);
				Debug.Log(string.Format("APPSEE: AddEvent with eventName {0}", eventName));
			}
		} catch (System.Exception ex) {
			Debug.Log(string.Format("APPSEE: AddEvent exception {0}", ex.Message));
		}
	}

	/**
	 * Adds a custom event with properties to the session
	 * @param	eventName	The name of the event
	 * @param	properties	A map used to provide custom properties to the event
	 */
	public static void AddEvent(string eventName, IDictionary<string, object> properties)
	{
		try {
			using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.appsee.Appsee"))
			{
				// The Java overload is chosen from the argument types, so eventName and properties
				// must map to a matching Java signature.
				using (AndroidJavaObject map = new AndroidJavaObject("java.util.HashMap"))
				{
					if (properties != null)
					{
						foreach (KeyValuePair<string, object> entry in properties)
						{
							using (AndroidJavaObject value = entry.Value == null ? null : ToJavaObject(entry.Value))
							{
								map.Call<AndroidJavaObject>("put", entry.Key, value);
							}
						}
					}
					pluginClass.CallStatic("addEvent", eventName, map);
				}
				Debug.Log(string.Format("APPSEE: AddEvent with eventName {0}, {1}", eventName, properties));
			}
		} catch (System.Exception ex) {
			Debug.Log(string.Format("APPSEE: AddEvent exception {0}", ex.Message));
		}
	}

	private static AndroidJavaObject ToJavaObject(object value)
	{
		if (value is bool) return new AndroidJavaObject("java.lang.Boolean", (bool)value);
		if (value is int) return new AndroidJavaObject("java.lang.Integer", (int)value);
		if (value is long) return new AndroidJavaObject("java.lang.Long", (long)value);
		if (value is float) return new AndroidJavaObject("java.lang.Float", (float)value);
		if (value is double) return new AndroidJavaObject("java.lang.Double", (double)value);
		return new AndroidJavaObject("java.lang.String", value.ToString());
	}
	
	/**
	 * Starts a new screen
	 * @param	screenName	The name of the screen
	 */
	public static void StartScreen(string screenName)
	{
		try {
			using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.appsee.Appsee"))
			{
				pluginClass.CallStatic("startScreen", screenName);
				Debug.Log(string.Format("APPSEE: StartScreen with screenName {0}", screenName));
			}
		} catch (System.Exception ex) {
			Debug.Log(string.Format("APPSEE: StartScreen exception {0}", ex.Message));
		}
	}
	
	/**
	 * Assigns a userID to the current user
	 * @param	userID	Your reference id for the user
	 */
	public static void SetUserID(string userID)
	{
		try {
			using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.appsee.Appsee"))
			{
				// The Java name is setUserId, with a lowercase d, unlike this method's own name.
				pluginClass.CallStatic("setUserId", userID);
				Debug.Log(string.Format("APPSEE: SetUserID with userID {0}", userID));
			}
		} catch (System.Exception ex) {
			Debug.Log(string.Format("APPSEE: SetUserID exception {0}", ex.Message));
		}
	}
	
	/**
	 * Assigns a geographic location to the user
	 * @param	latitude			The latitude of the user
	 * @param	longitude			The longitude of the user
	 * @param	horizontalAccuracy	A measurement of accuracy of the latitude-longitude measurements
	 * @param	verticalAccuracy	A measurement of accuracy of the altitude
	 */
	public static void SetLocation(double latitude, double longitude, float horizontalAccuracy, float verticalAccuracy)
	{
		// Unlike most methods here, a successful call is not logged. Only exceptions are.
		try {
			using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.appsee.Appsee"))
			{
				// The argument types set the Java signature that is looked up: two doubles, then
				// two floats. Changing a parameter type changes which Java method is called.
				pluginClass.CallStatic("setLocation", latitude, longitude, horizontalAccuracy, verticalAccuracy);
			}
		} catch (System.Exception ex) {
			Debug.Log(string.Format("APPSEE: SetLocation exception {0}", ex.Message));
		}
	}

	/**
	 * Assigns a description of the geographic location to the user
	 * @param	description	A formatted string to use to describe, see Appsee's dashboard for more information.
	 */
	public static void SetLocationDescription (string description)
	{
		try {
			using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.appsee.Appsee"))
			{
				pluginClass.CallStatic("setLocationDescription", description);
			}
		} catch (System.Exception ex) {
			Debug.Log(string.Format("APPSEE: SetLocationDescription exception {0}", ex.Message));
		}
	}
}
