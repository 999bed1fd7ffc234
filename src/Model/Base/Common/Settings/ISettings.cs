/*
 * Declares a user-settings store keyed by string: check that a key exists, read or write string,
 * float or int values, delete one key or all, and Save.
 */
namespace Assets.Model.Base.Common.Settings
{
    /// <summary>
    /// Описывает интерфейс класса, управляющего сохранением пользовательских параметров
    /// </summary>
    public interface ISettings
    {
        bool IsExist(string key);

        string GetString(string key);
        float GetFloat(string key);
        int GetInt(string key);

        void SetString(string key, string value);
        void SetFloat(string key, float value);
        void SetInt(string key, int value);

        void DeleteAll();
        void DeleteKey(string key);
        void Save();
    }
}
