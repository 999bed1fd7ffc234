using System;

namespace Assets.Dependencies.Advertising.Crittercism
{
    public static class Crittercism
    {
        private static bool _enabled;

        private static readonly string[] DevicesWithoutCrittercism = new string[]
            {}; 
        
        public static void Init(string model)
        {
            _enabled = IsEnabledCrittercism(model);

            if (!_enabled)
            {
                return;
            }
#if UNITY_ANDROID

            CrittercismAndroid.Init(Assets.Dependencies.Build.BuildSettings.CrittercismAppClientId);

#endif       
        }

        public static void LogHandledException(Exception e)
        {
            if (!_enabled)
            {
                return;
            }
            
#if UNITY_ANDROID
            CrittercismAndroid.LogHandledException(e);
#endif
        }

        public static void SetUsername(string username)
        {
            if (!_enabled)
            {
                return;
            }
            
#if UNITY_ANDROID
            CrittercismAndroid.SetUsername(username);    
#endif
        }

        public static void LeaveBreadcrumb(string l)
        {
            if (!_enabled)
            {
                return;
            }
            
#if UNITY_ANDROID
            CrittercismAndroid.LeaveBreadcrumb(l);    
#endif

        }
        
        private static bool IsEnabledCrittercism(string model)
        {
            if (string.IsNullOrEmpty(model))
            {
                return true;
            }

            return !Array.Exists(DevicesWithoutCrittercism, badModel =>
            {
                return badModel.ToLower() == model.ToLower();
            });
        }
    }

}
