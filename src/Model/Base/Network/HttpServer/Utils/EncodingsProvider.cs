/*
 * Turns a charset name into an Encoding and falls back to UTF-8 when the lookup throws. The
 * failure is remembered in static state for as long as callers keep asking for that same name, so
 * the failing lookup is skipped on repeat calls.
 */
using System;
using System.Text;

namespace Assets.Model.Base.Network.HttpServer.Utils
{
    public static class EncodingsProvider
    {
        private static bool _isEncodingErrorReceived = false;
        private static string _previousEncodingName = string.Empty;

        public static Encoding GetCorrectEncoding(string encodingName)
        {
            // Only a different name clears the remembered failure. If "X" fails and then "x" is
            // asked for, the fallback is reused because the comparison ignores case; a new name is
            // tried fresh.
            if (StringComparer.InvariantCultureIgnoreCase.Compare(_previousEncodingName, encodingName) != 0)
            {
                _isEncodingErrorReceived = false;
            }

            _previousEncodingName = encodingName;

            if (_isEncodingErrorReceived)
            {
                return Encoding.GetEncoding(Encoding.UTF8.WebName);
            }

            Encoding encoding;
            try
            {
                encoding = Encoding.GetEncoding(encodingName);
            }
            catch
            {
                _isEncodingErrorReceived = true;
                encoding = Encoding.GetEncoding(Encoding.UTF8.WebName);
            }

            return encoding;
        }
    }
}
