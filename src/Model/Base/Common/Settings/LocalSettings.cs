/*
 * Implements ISettings over Unity PlayerPrefs with the same methods as CloudSettings, so either
 * can stand behind the interface.
 */
namespace Assets.Model.Base.Common.Settings
{
    using UnityEngine;
    using Assets.Dependencies.Storages;

    public class LocalSettings : ISettings
    {
        public bool IsExist(string key)
        {
            return PlayerPrefs.HasKey(key);
        }

        /// <summary>
        /// PlayerPrefs getters return a default (empty string, 0 or 0f) for a missing key, so check
        /// IsExist when absence matters.
        /// </summary>
        public string GetString(string key)
        {
            return PlayerPrefs.GetString(key);
        }

        public float GetFloat(string key)
        {
            return PlayerPrefs.GetFloat(key);
        }

        public int GetInt(string key)
        {
            return PlayerPrefs.GetInt(key);
        }

        public void SetString(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
        }

        public void SetFloat(string key, float value)
        {
            PlayerPrefs.SetFloat(key, value);
        }

        public void SetInt(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
        }

        public void DeleteAll()
        {
            PlayerPrefs.DeleteAll();
        }

        public void DeleteKey(string key)
        {
            PlayerPrefs.DeleteKey(key);
        }

        public void Save()
        {
            // Writes pending PlayerPrefs changes to disk now, instead of waiting for Unity to do
            // it.
            PlayerPrefs.Save();
        }
    }
}
