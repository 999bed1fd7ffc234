// Stand-in for the NGUI interface kit: Localization, the key-to-text table that labels read.
using System;
using System.Collections.Generic;

public static class Localization
{
    private static Dictionary<string, string> mDictionary;

    private static string mLanguage;

    /// <summary>
    /// Raised after a new table is set, so localized labels read their text again.
    /// </summary>
    internal static event Action onLocalize;

    /// <summary>
    /// The language of the table set last.
    /// </summary>
    public static string language
    {
        get { return mLanguage; }
    }

    /// <summary>
    /// Makes the given table the current one.
    /// </summary>
    public static void Set(string languageName, Dictionary<string, string> dictionary)
    {
        mLanguage = languageName;
        mDictionary = dictionary;
        if (onLocalize != null)
        {
            onLocalize();
        }
    }

    /// <summary>
    /// The text of the key in the current table, or the key itself when it is missing.
    /// </summary>
    public static string Get(string key)
    {
        if (key == null)
        {
            return null;
        }
        string value;
        var dictionary = mDictionary;
        if (dictionary != null && dictionary.TryGetValue(key, out value))
        {
            return value;
        }
        return key;
    }

    public static string Format(string key, params object[] parameters)
    {
        return string.Format(Get(key), parameters);
    }
}
