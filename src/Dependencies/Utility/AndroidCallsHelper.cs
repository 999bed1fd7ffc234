/*
 * Wraps Unity's Android Java interop. Instance methods call static Java methods on the class named
 * by TargetClassName. Static methods call instance methods on the current Unity player activity.
 * Each call creates and disposes its own Java reference, so nothing is cached between calls. The
 * void and typed-return overloads follow the same path.
 */
using System;
using UnityEngine;

namespace Assets.Dependencies.Utility
{
    public class AndroidCallsHelper
    {
        #region Public

        /// <summary>
        /// Leaves TargetClassName null, so the instance CallStaticMethod overloads throw. The
        /// setter is private, so only the other constructor can supply a name.
        /// </summary>
        public AndroidCallsHelper()
        {
        }

        public AndroidCallsHelper(string helperClassName)
        {
            TargetClassName = helperClassName;
        }

        public string TargetClassName { get; private set; }

        public void CallStaticMethod(string methodName, params object[] args)
        {
            // The check runs before any Java lookup, so a null or empty name fails with a plain
            // Exception rather than a Java-side error.
            if (string.IsNullOrEmpty(TargetClassName))
            {
                throw new Exception("You must set TargetClassName before call this method");
            }

            // The class reference is looked up again on every call and released when the using
            // block ends.
            using (var helperClass = new AndroidJavaClass(TargetClassName))
            {
                helperClass.CallStatic(methodName, args);
            }
        }

        public T CallStaticMethod<T>(string methodName, params object[] args)
        {
            if (string.IsNullOrEmpty(TargetClassName))
            {
                throw new Exception("You must set TargetClassName before call this method");
            }

            using (var helperClass = new AndroidJavaClass(TargetClassName))
            {
                return helperClass.CallStatic<T>(methodName, args);
            }        
        }

        /// <summary>
        /// Reads UnityPlayer.currentActivity on every call, so the activity current at that moment
        /// is used. Both references are disposed afterwards.
        /// </summary>
        public static void CallMethodFromActivity(string methodName, params object[] args)
        {
            using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                currentActivity.Call(methodName, args);
            }
        }

        public static T CallMethodFromActivity<T>(string methodName, params object[] args)
        {
            using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                return currentActivity.Call<T>(methodName, args);
            }
        }

        #endregion
    }
}
