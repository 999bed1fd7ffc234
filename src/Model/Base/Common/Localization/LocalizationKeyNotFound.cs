/*
 * Exception carrying a missing localization key, both in Key and quoted in its message text.
 */
using System;

namespace Assets.Model.Base.Common.Localization
{
    public class LocalizationKeyNotFound : InvalidOperationException
    {
        public LocalizationKeyNotFound(string key) : base(String.Format("Localization key \"{0}\" not found.", key))
        {
            Key = key;
        }

        public string Key { get; private set; }
    }
}
