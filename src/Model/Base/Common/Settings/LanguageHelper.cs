/*
 * Maps between locale strings, the Language enum, localization keys for language names and country
 * flag sprites. LocaleLanguages is the main table: Languages, ToLocale, GetLanguage and the
 * two-letter culture resolver all scan it. LanguagesNames and CountriesSprites are separate
 * lookups. IsDisabled always reports Chinese, Korean and Japanise as disabled.
 */
namespace Assets.Model.Base.Common.Settings
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Globalization;

    public static class LanguageHelper
    {
        /// <summary>
        /// The empty key maps to None, so an empty locale resolves to None and None maps back to an
        /// empty string.
        /// </summary>
        private static readonly Dictionary<string, Language> LocaleLanguages = new Dictionary<string, Language>
        {
            { string.Empty, Language.None },
            { "en-US", Language.English },
            { "ru-RU", Language.Russian },
            { "de-DE", Language.German },
            { "fr-FR", Language.French },
            { "es-ES", Language.Spanish },
            { "it-IT", Language.Italian },
            { "pt-PT", Language.Portuguese },
            { "zh-CN", Language.Chinese },
            { "ko-KR", Language.Korean },
            { "ja-JP", Language.Japanise }
        };

        /// <summary>
        /// Has no entry for Japanise, so ToName returns null for that language.
        /// </summary>
        private static readonly Dictionary<Language, string> LanguagesNames = new Dictionary<Language, string>
        {
            { Language.None,        string.Empty },
            { Language.English,     "forms-formClan_language_en" },
            { Language.Russian,     "forms-formClan_language_ru" },
            { Language.German,      "forms-formClan_language_de" },
            { Language.French,      "forms-formClan_language_fr" },
            { Language.Spanish,     "forms-formClan_language_es" },
            { Language.Italian,     "forms-formClan_language_it" },
            { Language.Portuguese,  "forms-formClan_language_pt" },
            { Language.Chinese,     "forms-formClan_language_zh" },
            { Language.Korean,      "forms-formClan_language_ko" }
        };

        /// <summary>
        /// Keyed by country number rather than by Language; ids 0 and 1 share the en sprite.
        /// </summary>
        public static readonly Dictionary<int, string> CountriesSprites = new Dictionary<int, string>
        {
            {0, "en"},    // Default
            {1, "en"},    // US
            {2, "ru"},    // Russia
            {3, "de"},    // Germany
            {4, "fr"},    // France
            {5, "es"},    // Spain
            {6, "it"},    // Italy
            {7, "pt"},    // Portugal
            {8, "zh"},    // China
            {10, "flag_jp"},   // Japanise

            // Korean
            {9, "ko"},
        };

        /// <summary>
        /// Built once from the locale table without None, giving ten languages, the disabled ones
        /// included.
        /// </summary>
        public static readonly Language[] Languages = LocaleLanguages.Values.Where(l => l != Language.None).ToArray();

        public static IEnumerable<Language> GetEnabledLanguages()
        {
            return Languages.Where(language => !IsDisabled(language));
        }

        /// <summary>
        /// Hard-coded, and independent of FeatureSettings.DisabledLanguages.
        /// </summary>
        public static bool IsDisabled(this Language lg)
        {
            return lg == Language.Chinese || lg == Language.Korean || lg == Language.Japanise;
        }

        public static string ToLocale(this Language lang)
        {
            // Linear reverse lookup that returns the locale whose value matches, or null for an
            // enum value missing from the table.
            foreach (var l in LocaleLanguages)
            {
                if (lang == l.Value)
                {
                    return l.Key;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns a localization key with a language's short name,
        /// e.g "English", "Pycckий"
        /// </summary>
        public static string ToName(Language language)
        {
            string languageName;
            // TryGetValue leaves languageName null for a missing language, so no exception is
            // thrown.
            LanguagesNames.TryGetValue(language, out languageName);
            return languageName;
        }

        public static Language GetLanguage(string locale)
        {
            foreach (var lang in LocaleLanguages)
            {
                // Case-insensitive exact match: "EN-us" gives English, while "en" alone gives
                // None. A null locale throws NullReferenceException.
                if (locale.Equals(lang.Key, StringComparison.OrdinalIgnoreCase))
                {
                    return lang.Value;
                }
            }

            return Language.None;
        }

        public static string InvariantLocale
        {
            get { return "en-US"; }
        }

        public static CultureInfo LocaleNameToCultureInfo(string localeName)
        {
            // Accepts only two-letter codes; anything else, including full locales like "de-DE",
            // falls back to en-US.
            if (string.IsNullOrEmpty(localeName) || localeName.Length != 2)
            {
                return new CultureInfo(InvariantLocale);
            }

            var localeLower = localeName.ToLower();
            foreach (var locale in LocaleLanguages.Keys)
            {
                // Prefix match on the lowered code: "DE" becomes "de" and resolves to de-DE, while
                // an unknown code like "nl" falls through to en-US.
                if (!string.IsNullOrEmpty(locale) && locale.StartsWith(localeLower))
                {
                    return new CultureInfo(locale);
                }
            }

            return new CultureInfo(InvariantLocale);
        }
    }

}
