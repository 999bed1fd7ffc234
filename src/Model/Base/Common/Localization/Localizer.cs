/*
 * Keeps one process-wide ILocalizator set by Init and offers helpers over it: lookups that fall
 * back to the key, locale checks, and culture-formatted local date and time strings.
 */
using System;
using System.Globalization;

namespace Assets.Model.Base.Common.Localization
{
    public static class Localizer
    {
        private static ILocalizator _localizator;

        public static void Init(ILocalizator implementation)
        {
            _localizator = implementation;
        }

        public static ILocalizator Instance { get { return _localizator; } }

        public static string SafeLocalize(string key)
        {
            // Before Init, or after Init(null), the key itself is returned unchanged.
            return _localizator != null ? _localizator.Localize(key) : key;
        }

        public static bool IsEnglish
        {
            // Locale must equal "en" exactly, so a value such as "en-US" gives false; IsRussian
            // works the same way with "ru".
            get { return _localizator != null && _localizator.Locale == "en"; }
        }

        public static bool IsRussian
        {
            get { return _localizator != null && _localizator.Locale == "ru"; }
        }

        public static string GetLocalDateTimeString(DateTime time, bool addSeconds = false, string separator = " ")
        {
            // Instance must be set first, or this line throws. The zone offset for the given
            // moment is then added, so 12:00 with a +03:00 offset prints as 15:00 in the culture's
            // short date and time patterns.
            DateTimeFormatInfo format = Instance.CurrentCulture.DateTimeFormat;
            TimeSpan offset = TimeZone.CurrentTimeZone.GetUtcOffset( time );
            DateTime localTime = time + offset;
            string timePattern = addSeconds ? format.LongTimePattern : format.ShortTimePattern;
            return localTime.ToString(format.ShortDatePattern + separator + timePattern);
        }

        public static string GetLocalDateString(DateTime time)
        {
            DateTimeFormatInfo format = Instance.CurrentCulture.DateTimeFormat;
            TimeSpan offset = TimeZone.CurrentTimeZone.GetUtcOffset( time );
            DateTime localTime = time + offset;
            return localTime.ToString(format.ShortDatePattern);
        }

        public static string GetLocalTimeString(DateTime time, bool addSeconds = false)
        {
            DateTimeFormatInfo format = Instance.CurrentCulture.DateTimeFormat;
            TimeSpan offset = TimeZone.CurrentTimeZone.GetUtcOffset( time );
            DateTime localTime = time + offset;
            string timePattern = addSeconds ? format.LongTimePattern : format.ShortTimePattern;
            return localTime.ToString(timePattern);
        }
    }
}
