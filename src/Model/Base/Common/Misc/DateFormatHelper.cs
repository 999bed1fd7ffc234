/*
 * Formats a TimeSpan into localized text in weeks, days, hours, minutes and seconds along three
 * paths. GetDateTimeString turns a mode into a unit limit and builds a new string through GetTime,
 * skipping zero units. GetDateTimeString2 takes a unit count from FormatterData and, once one unit
 * is written, also writes each smaller unit even when it is zero. GetDateTimeStringPreAllocated
 * writes into a reused, pinned string held in the caller's AllocatedTimeData, rewriting it only
 * when a shown value changed. It relies on static label fields filled at the start of each
 * rebuild.
 */
using System;
using System.Text;
using Assets.Model.Base.Common.Localization;
using UnityEngine;

namespace Assets.Model.Base.Common.Misc
{
    using System.Runtime.InteropServices;

    //Класс, который помогает собрать дату в различных форматах
    public static class DateFormatHelper
    {
        /// <summary>
        /// Number of units the FormatterData-based methods may write, largest unit first.
        /// </summary>
        public enum TimeFormat : int
        {
            Two = 2,
            Three = 3,
            All = 5
        }

        /// <summary>
        /// Passed as maxCount to GetTime, where counting starts at 1 and a unit is skipped once the
        /// count reaches the limit. Each limit therefore allows one unit fewer than its value: Full
        /// allows five, WithoutSeconds four, ThreeValues three and Short two.
        /// </summary>
        private const int ShortFormatConst = 3;
        private const int FullFormatConst = 6;
        private const int WithoutSecondsFormatConst = 5;
        private const int ThreeValuesConst = 4;
        
        //Метод возвращает время в строке. В зависимости от параметра mode:
        // 0 - выводится вся строка
        // 1 - выводится вся строка без секунд
        // 2 - выводится 2 крайних значения (дни-часы, часы-минуты, минуты-секунды)
        public static string GetDateTimeString(this TimeSpan time, DateFormatModes mode, bool colonFormat = false, bool shortLocalization = false, bool ignoreWeeks = false)
        {
            // Only WithoutSeconds suppresses seconds. An unknown mode falls back to TimeSpan's own
            // ToString format.
            switch (mode)
            {
                case DateFormatModes.Full:
                    return GetTime(FullFormatConst, time, colonFormat, ignoreWeeks);

                case DateFormatModes.WithoutSeconds:
                    return GetTime(WithoutSecondsFormatConst, time, colonFormat, ignoreWeeks, true);

                case DateFormatModes.Short:
                    return GetTime(ShortFormatConst, time, colonFormat, ignoreWeeks);

                case DateFormatModes.ThreeValues:
                    return GetTime(ThreeValuesConst, time, colonFormat, ignoreWeeks);

                default:
                    return time.ToString();
            }
        }

        //Метод формирования строки времени
        private static string GetTime(int maxCount, TimeSpan time, bool colonFormat = false, bool ignpreWeeks = false, bool ignoreSeconds = false)
        {
            string seconds = Localizer.SafeLocalize("utils-common-dateUtils-second");

            // Weeks are split out of the day count unless they are ignored; e.g. 10 days gives 1
            // week and 3 days, and with weeks ignored all 10 stay as days.
            int weeks = ignpreWeeks ? 0 : time.Days / 7;
            int days = time.Days - weeks * 7;

            // Seconds count as present only when non-zero and not suppressed. This also decides
            // whether a zero minutes field is written.
            bool hasRealSeconds = time.Seconds != 0 && !ignoreSeconds;

            int count = 1;

            // In colon form, hours and minutes are zero-padded and use " :" in place of the label,
            // so 2 h 5 min 7 s becomes "02 : 05 : 07". Weeks and days keep their labels.
            string additionalFormat = colonFormat ? "{0:00}{1} " : "{0} {1} ";

            StringBuilder sb = new StringBuilder();
            // Weeks are written without checking the limit, since count starts at 1 and the
            // smallest limit passed in is 3.
            if (weeks != 0)
            {
                string weekLoc = Localizer.SafeLocalize("utils-common-dateUtils-week");
                sb.Append(string.Format("{0} {1} ", weeks, weekLoc));

                ++count;
            }

            // Example with Short (limit 3) and 1 day 2 h 30 min 15 s: days and hours are written
            // and count reaches 3. Minutes and seconds are then dropped, giving "1 <day> 2
            // <hour>".
            if (days != 0 && count != maxCount)
            {
                string dayLoc = Localizer.SafeLocalize("utils-common-dateUtils-day");
                sb.Append(string.Format("{0} {1} ", days, dayLoc));

                ++count;
            }

            if (time.Hours != 0 && count != maxCount)
            {
                string hoursLoc = Localizer.SafeLocalize("utils-common-dateUtils-hous");
                string hours = colonFormat ? " :" : hoursLoc;

                sb.Append(string.Format(additionalFormat, time.Hours, hours));
                ++count;
            }

            // A zero minutes value is still written between non-zero hours and seconds, so 2 h 0
            // min 5 s keeps its middle unit instead of reading 2 h 5 s.
            if (time.Minutes != 0 || (time.Hours != 0 && hasRealSeconds))
            {
                if (count != maxCount)
                {
                    string minutesLoc = Localizer.SafeLocalize("utils-common-dateUtils-minute");
                    string minutes = colonFormat ? " :" : minutesLoc;

                    sb.Append(string.Format(additionalFormat, time.Minutes, minutes));
                    ++count;
                }
            }

            // Seconds are written within the limit when present or when the whole span is zero. In
            // colon form they are written regardless of the limit.
            if ((hasRealSeconds || time == TimeSpan.Zero) && count != maxCount || colonFormat)
            {
                // In colon form with any larger unit present, seconds are two-digit and unlabelled
                // to end the colon sequence. Otherwise they carry the seconds label.
                bool everythingElseIsZero = colonFormat && (weeks != 0 || days != 0 || time.Hours != 0 || time.Minutes != 0);
                string sec = everythingElseIsZero ? string.Empty : seconds;

                sb.Append(string.Format(everythingElseIsZero ? "{0:00}{1} " : "{0} {1} ", time.Seconds, sec));
            }

            // Covers spans where nothing was written, such as seconds only with seconds
            // suppressed, yielding "0 <second>".
            if (sb.Length == 0)
            {
                sb.Append(string.Format("{0} {1} ", 0, seconds));
            }

            // Each part ends with a space, so the trailing one is trimmed.
            return sb.ToString().TrimEnd();
        }
        
        /// <summary>
        /// Unlike GetTime, zero units are skipped only until the first unit is written; after that
        /// each following unit is written even when zero, until Format's count runs out. Example
        /// with Format Two and 1 h 0 min 5 s: hours and then minutes are written, giving "1
        /// &lt;hour&gt; 0 &lt;minute&gt;". A null argument gives an empty string.
        /// </summary>
        public static string GetDateTimeString2(FormatterData formatterData)
        {
            if (formatterData == null)
                return string.Empty;

            int weeks = formatterData.Time.Days / 7;
            int days = formatterData.Time.Days - weeks * 7;
            int count = (int)formatterData.Format;
            bool isWorked = false;

            StringBuilder sb = new StringBuilder();
            if (count > 0 && weeks != 0)
            {
                sb.Append(string.Format("{0} {1} ", weeks, Localizer.SafeLocalize("utils-common-dateUtils-week")));
                count--;

                isWorked = true;
            }

            if (count > 0)
            {
                if (days != 0 || isWorked)
                {
                    sb.Append(string.Format("{0} {1} ", days, Localizer.SafeLocalize("utils-common-dateUtils-day")));
                    count--;

                    isWorked = true;
                }
            }

            if (count > 0)
            {
                if (formatterData.Time.Hours != 0 || isWorked)
                {
                    sb.Append(string.Format("{0} {1} ", formatterData.Time.Hours, Localizer.SafeLocalize("utils-common-dateUtils-hous")));
                    count--;

                    isWorked = true;
                }
            }

            if (count > 0)
            {
                if (formatterData.Time.Minutes != 0 || isWorked)
                {
                    sb.Append(string.Format("{0} {1} ", formatterData.Time.Minutes, Localizer.SafeLocalize("utils-common-dateUtils-minute")));
                    count--;

                    isWorked = true;
                }
            }

            if (count > 0)
            {
                // With milliseconds off, seconds are written even as a lone "0", so a zero span
                // never yields an empty string. With milliseconds on and nothing else written,
                // zero seconds are left out and the result is empty.
                if (formatterData.Time.Seconds != 0 || isWorked || !formatterData.ShowMilliseconds)
                {
                    string timeStr = formatterData.Time.Seconds.ToString();
                    if (formatterData.ShowMilliseconds)
                    {
                        // Tenths of a second follow the delimiter; e.g. 2.750 s gives "2", then
                        // the delimiter, then "7".
                        timeStr = timeStr + Localizer.SafeLocalize("utils-common-dateUtils-millisecondsDelimiter") + ((int)(formatterData.Time.Milliseconds / 100.0)).ToString();
                    }

                    sb.Append(string.Format("{0} {1} ", timeStr, Localizer.SafeLocalize("utils-common-dateUtils-second")));
                    count--;

                    isWorked = true;
                }
            }
            return sb.ToString().TrimEnd();
        }

        /// <summary>
        /// Returns null when no shown value differs from the last call, so the caller keeps its
        /// previous text. Otherwise it rewrites timeData.ResultString in place and returns that
        /// same instance. Unlike GetDateTimeString2, zero units are always skipped and do not use
        /// up the count.
        /// </summary>
        public static string GetDateTimeStringPreAllocated(AllocatedTimeData timeData, FormatterData formatterData)
        {
            if (formatterData == null)
                return string.Empty;
            if (timeData == null)
                return string.Empty;
            
            int weeks = formatterData.Time.Days / 7;
            int days = formatterData.Time.Days - weeks * 7;
            int count = (int)formatterData.Format;
            
            if(!IsDateChanged(timeData, formatterData, count))
                return null;

            // Labels are reloaded on every rebuild into static fields that EstimateStringLength
            // and FillString read, so they must be set before Realocate runs.
            _weekNameLoc = Localizer.SafeLocalize("utils-common-dateUtils-week");
            _dayNameLoc = Localizer.SafeLocalize("utils-common-dateUtils-day");
            _hoursNameLoc = Localizer.SafeLocalize("utils-common-dateUtils-hous");
            _minutesNameLoc = Localizer.SafeLocalize("utils-common-dateUtils-minute");
            _secondsNameLoc = Localizer.SafeLocalize("utils-common-dateUtils-second");
            _milisecondsNameLoc = Localizer.SafeLocalize("utils-common-dateUtils-millisecondsDelimiter");
            
            int currentCharIndex = 0;
            
            // The buffer is pinned for the writes below and cleared to NUL so text from a longer
            // previous result does not remain.
            Realocate(formatterData, timeData);
            ClearString(timeData);
            
            count = (int)formatterData.Format;
            if (count > 0)
            {
                timeData.Weeks = weeks;
                if (FillString(timeData, weeks, 0, _weekNameLoc, ref currentCharIndex))
                    count--;
            }
            if (count > 0)
            {
                timeData.Days = days;
                if (FillString(timeData, days, 0, _dayNameLoc, ref currentCharIndex))
                    count--;
            }
            if (count > 0)
            {
                timeData.Hours = formatterData.Time.Hours;
                if (FillString(timeData, formatterData.Time.Hours, 0, _hoursNameLoc, ref currentCharIndex))
                    count--;
            }
            if (count > 0)
            {
                timeData.Minutes = formatterData.Time.Minutes;
                if (FillString(timeData, formatterData.Time.Minutes, 0, _minutesNameLoc, ref currentCharIndex))
                    count--;
            }
            // Tenths are written only when milliseconds are shown but are stored either way, so
            // the next change check sees them. A zero seconds value writes nothing, even with a
            // non-zero fraction.
            if (count > 0)
            {
                timeData.Seconds = formatterData.Time.Seconds;
                timeData.Miliseconds = formatterData.Time.Milliseconds / 100;
                FillString(timeData, formatterData.Time.Seconds,
                    formatterData.ShowMilliseconds ? formatterData.Time.Milliseconds / 100 : 0, _secondsNameLoc, ref currentCharIndex);
            }
            // The pin is released before returning, so Handle is valid only during this call.
            timeData.Handle.Free();
            return timeData.ResultString;
        }

        /// <summary>
        /// Walks the units from weeks down to tenths of a second, comparing stored values against
        /// new ones. A unit uses up one of the component count only when either of its values is
        /// non-zero, and the first difference within the count returns true. If the stored and new
        /// values are all zero, nothing is compared and the result is false.
        /// </summary>
        private static bool IsDateChanged(AllocatedTimeData timeData, FormatterData formatterData, int componentsCount)
        {
            int weeks = formatterData.Time.Days / 7;
            int days = formatterData.Time.Days - weeks * 7;

            if (IsValueChanged(timeData.Weeks, ref componentsCount, weeks)) return true;
            if (IsValueChanged(timeData.Days, ref componentsCount, days)) return true;
            if (IsValueChanged(timeData.Hours, ref componentsCount, formatterData.Time.Hours)) return true;
            if (IsValueChanged(timeData.Minutes, ref componentsCount, formatterData.Time.Minutes)) return true;
            if (IsValueChanged(timeData.Seconds, ref componentsCount, formatterData.Time.Seconds)) return true;
            if (IsValueChanged(timeData.Miliseconds, ref componentsCount, formatterData.Time.Milliseconds / 100)) return true;
            return false;
        }

        private static bool IsValueChanged(int value, ref int componentsCount, int reference)
        {
            if (componentsCount > 0 && (value != 0 || reference != 0))
            {
                componentsCount--;
                if (value != reference)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A new NUL-filled string is made only when the current one is missing or shorter than the
        /// estimate; otherwise the existing instance is reused. In both cases it is pinned so its
        /// characters can be written through a pointer.
        /// </summary>
        private static void Realocate(FormatterData formatterData, AllocatedTimeData timeData)
        {
            var estimatedLength = EstimateStringLength(formatterData);
            if (string.IsNullOrEmpty(timeData.ResultString) || timeData.ResultString.Length < estimatedLength)
            {
                timeData.ResultString = new string((char)0, estimatedLength);

            }
            timeData.Handle = GCHandle.Alloc(timeData.ResultString, GCHandleType.Pinned);
        }

        /// <summary>
        /// Sums all six label lengths, the digit counts of each unit and 12 spare characters, then
        /// doubles the total. Example: labels totalling 20 chars with 1 h 30 min 5 s (digits
        /// 0+0+1+2+1 = 4) give (20+4+12)*2 = 72.
        /// </summary>
        private static int EstimateStringLength(FormatterData formatterData)
        {
            int estimatedLength = 0;
            estimatedLength += _weekNameLoc.Length;
            estimatedLength += _dayNameLoc.Length;
            estimatedLength += _hoursNameLoc.Length;
            estimatedLength += _minutesNameLoc.Length;
            estimatedLength += _secondsNameLoc.Length;
            estimatedLength += _milisecondsNameLoc.Length;

            int weeks = formatterData.Time.Days / 7;
            int days = formatterData.Time.Days - weeks * 7;
            estimatedLength += NumberToDigitCount(weeks);
            estimatedLength += NumberToDigitCount(days);
            estimatedLength += NumberToDigitCount(formatterData.Time.Hours);
            estimatedLength += NumberToDigitCount(formatterData.Time.Minutes);
            estimatedLength += NumberToDigitCount(formatterData.Time.Seconds);
            estimatedLength += 12;

            estimatedLength *= 2;

            return estimatedLength;
        }

        /// <summary>
        /// Writes NUL over every character of the buffer, starting at offset zero.
        /// </summary>
        private static void ClearString(AllocatedTimeData timeData)
        {
            IntPtr ptr = timeData.Handle.AddrOfPinnedObject();
            int currentCharIndex = 0;
            for (int i = 0; i < timeData.ResultString.Length; i++)
            {
                WriteChar(ptr, '\0', ref currentCharIndex);
            }
        }

        /// <summary>
        /// Zero writes nothing and returns false, so the caller uses up a component only when text
        /// was written. Otherwise it writes the digits from most significant, then the delimiter
        /// and one fraction digit if any, then " label ". Example: 42 writes '4' then '2', since 48
        /// is the code of '0'.
        /// </summary>
        private static bool FillString(AllocatedTimeData timeData, int number, int fractionPart, string localization, ref int currentCharIndex)
        {
            if (number != 0)
            {
                IntPtr ptr = timeData.Handle.AddrOfPinnedObject();
                int number2 = number;

                int digitsCount = NumberToDigitCount(number2);

                for (int i = 0; i < digitsCount; i++)
                {
                    WriteChar(ptr, (char)(48 + GetDigitAtIndex(number, digitsCount - i - 1)), ref currentCharIndex);
                    number2 /= 10;
                }
                if (fractionPart != 0)
                {
                    WriteString(ptr, _milisecondsNameLoc, ref currentCharIndex);
                    WriteChar(ptr, (char) (48 + fractionPart), ref currentCharIndex);
                }
                WriteChar(ptr, ' ', ref currentCharIndex);
                WriteString(ptr, localization, ref currentCharIndex);
                WriteChar(ptr, ' ', ref currentCharIndex);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The offset counts bytes, so each character advances it by two, the width of a UTF-16
        /// char.
        /// </summary>
        private static void WriteChar(IntPtr buffer, char ch, ref int currentCharIndex)
        {
            Marshal.WriteInt32(buffer, currentCharIndex, (int)ch);
            currentCharIndex += 2;
        }

        private static void WriteString(IntPtr buffer, string str, ref int currentCharIndex)
        {
            for (int i = 0; i < str.Length; i++)
            {
                WriteChar(buffer, str[i], ref currentCharIndex);
            }
        }

        /// <summary>
        /// Zero has no digits here. Otherwise the count is 1 plus the floor of log10: 7 gives 1, 42
        /// gives 2 and 100 gives 3.
        /// </summary>
        private static int NumberToDigitCount(int number)
        {
            int digitCount = 0;
            if (number != 0)
            {
                digitCount += 1 + Mathf.FloorToInt(Mathf.Log10(number));
            }
            return digitCount;
        }

        /// <summary>
        /// Example: value 4725 at index 2 gives 4725 / 100 = 47, then 47 % 10 = 7.
        /// </summary>
        private static int GetDigitAtIndex(int value, int index)
        {
            return (int)(value / Math.Pow(10, index)) % 10;
        }

        /// <summary>
        /// Localized unit labels shared by the preallocated path and refreshed at the start of each
        /// rebuild.
        /// </summary>
        private static string _weekNameLoc;
        private static string _dayNameLoc;
        private static string _hoursNameLoc;
        private static string _minutesNameLoc;
        private static string _secondsNameLoc;
        private static string _milisecondsNameLoc;

        /// <summary>
        /// Caller-owned state for one display. It holds the reused result string, the pin handle
        /// during a write and the unit values last written, which IsDateChanged compares against.
        /// Miliseconds holds tenths of a second.
        /// </summary>
        public class AllocatedTimeData
        {
            public string ResultString;
            public GCHandle Handle ;
            public int Weeks;
            public int Days;
            public int Hours;
            public int Minutes;
            public int Seconds;
            public int Miliseconds;
        }

        /// <summary>
        /// Input to the FormatterData-based methods: the span, how many units to show and whether
        /// to append tenths of a second to the seconds.
        /// </summary>
        public class FormatterData
        {
            public TimeSpan Time;
            public TimeFormat Format = TimeFormat.All;
            public bool ShowMilliseconds = false;
        }
    }
}
