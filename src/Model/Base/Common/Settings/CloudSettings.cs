/*
 * Implements ISettings by passing every call unchanged to the static CloudStorage, so it can stand
 * behind the same interface as the PlayerPrefs-backed LocalSettings.
 */
namespace Assets.Model.Base.Common.Settings
{
    using Assets.Dependencies.Storages;

    public class CloudSettings: ISettings
    {
        /// <summary>
        /// Call this before the getters when a missing key must be told apart from a stored value.
        /// </summary>
        public bool IsExist(string key)
        {
            return CloudStorage.IsExist(key);
        }

        public string GetString(string key)
        {
            return CloudStorage.GetString(key);
        }

        public float GetFloat(string key)
        {
            return CloudStorage.GetFloat(key);
        }

        public int GetInt(string key)
        {
            return CloudStorage.GetInt(key);
        }

        public void SetString(string key, string value)
        {
            CloudStorage.SetString(key, value);
        }

        public void SetFloat(string key, float value)
        {
            CloudStorage.SetFloat(key, value);
        }

        public void SetInt(string key, int value)
        {
            CloudStorage.SetInt(key, value);
        }

        public void DeleteAll()
        {
           CloudStorage.DeleteAll();
        }

        public void DeleteKey(string key)
        {
            CloudStorage.DeleteKey(key);
        }

        /// <summary>
        /// This class keeps no buffer of its own; any flushing is whatever CloudStorage.Save does.
        /// </summary>
        public void Save()
        {
            CloudStorage.Save();
        }
    }
}
