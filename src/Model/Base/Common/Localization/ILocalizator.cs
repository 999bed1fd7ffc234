/*
 * Contract for a localizer set up through Init with a locale and key-to-text dictionary, then
 * queried by key with optional format arguments, holding a policy for missing keys.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Assets.Model.Base.Common.Localization
{
    public interface ILocalizator
    {
        ILocalizationPolicy NotFoundPolicy { get; set; }
        string Locale { get; }

        // including base locale
        void Init(string locale, Dictionary<string, string> keyValueDict);

        string Localize(string key);
        string Localize(string key, params object[] args);

        CultureInfo CurrentCulture { get; }
    }
}
