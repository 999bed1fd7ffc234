/*
 * Triggers different failures on purpose so that crash reporting can be exercised. They are a
 * native crash through an Android plugin class, a Crashlytics forced crash, and managed
 * division-by-zero, null reference, out-of-range and plain exceptions.
 */
using Fabric.Crashlytics;
using UnityEngine;

namespace Assets.Model.Base.Common.Misc
{
    internal static class CrashHelper
    {
        /// <summary>
        /// Never assigned, so it stays null and InitiateCrashNullPointer throws when calling
        /// through it.
        /// </summary>
        private static string emptyStr;

        public static void InitiateCrash()
        {
            using (var pluginClass = new AndroidJavaClass("com.braredex.Utils"))
            {
                pluginClass.CallStatic("InitiateCrash");
            }
        }

        public static void InitiateFabricCrash()
        {
            Crashlytics.Crash();
        }

        public static void InitiateCrashZeroDivision()
        {
            int x = 0;
            int y = 0;
            int z = x / y;
        }

        public static void InitiateCrashNullPointer()
        {
            emptyStr.GetHashCode();
        }

        public static void InitiateCrashOutOfRange()
        {
            int[] array = { 1, 2, };
            int res = array[10];
        }

        public static void InitiateException()
        {
            throw new System.Exception("console throw");
        }

    }
    
}
