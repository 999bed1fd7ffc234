/*
 * Registers a URL receiver with an Android Java class and parses URL query strings into name/value
 * collections.
 */
using System;
using System.Collections.Specialized;

using UnityEngine;

namespace Assets.Dependencies.Helpers
{
    public static class UrlProcessing
    {
        private const string AndroidJavaClass = "com.braredex.CustomBraredexNativeActivity";

        public static void Init(string receiverObjectName, Action<string> receiverMethod)
        {
            using (var javaClass = new AndroidJavaClass(AndroidJavaClass))
                javaClass.CallStatic("setUrlReceiver", receiverObjectName, receiverMethod.Method.Name);
        }

        public static NameValueCollection ParseQueryString(string s)
        {
            var nvc = new NameValueCollection();
            // Everything up to and including the first '?' is dropped; input without '?' is
            // treated as a bare query.
            if (s.Contains("?"))
                s = s.Substring(s.IndexOf('?') + 1);
            foreach (var pair in s.Split('&'))
            {
                // The limit of 2 splits only at the first '=', so "a=b=c" yields key "a" and value
                // "b=c", and "flag" yields "flag" with an empty value; nothing is URL-decoded.
                var parts = pair.Split(new[] { '=' }, 2);
                nvc.Add(parts[0], parts.Length == 2 ? parts[1] : string.Empty);
            }
            return nvc;
        }
    }
}
