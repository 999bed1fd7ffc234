// Stand-in for the cloud key-value storage device plug-in (Assets.Dependencies.Storages): keeps
// the values in memory for the run; syncs nothing. A missing key reads as an empty string or 0.
using System.Collections.Generic;

namespace Assets.Dependencies.Storages
{
    public static class CloudStorage
    {
        private static readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public static void Init()
        {
        }

        public static bool IsExist(string key)
        {
            lock (Values)
            {
                return Values.ContainsKey(key);
            }
        }

        public static string GetString(string key)
        {
            return Get(key) as string ?? string.Empty;
        }

        public static float GetFloat(string key)
        {
            var value = Get(key);
            return value is float ? (float)value : 0f;
        }

        public static int GetInt(string key)
        {
            var value = Get(key);
            return value is int ? (int)value : 0;
        }

        public static void SetString(string key, string value)
        {
            Set(key, value);
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value);
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static void DeleteKey(string key)
        {
            lock (Values)
            {
                Values.Remove(key);
            }
        }

        public static void DeleteAll()
        {
            lock (Values)
            {
                Values.Clear();
            }
        }

        public static void Save()
        {
        }

        private static object Get(string key)
        {
            lock (Values)
            {
                object value;
                return Values.TryGetValue(key, out value) ? value : null;
            }
        }

        private static void Set(string key, object value)
        {
            lock (Values)
            {
                Values[key] = value;
            }
        }
    }
}
