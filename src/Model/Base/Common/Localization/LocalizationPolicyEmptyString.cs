/*
 * Key-not-found policy that answers every missing key with String.Empty instead of the key or an
 * error.
 */
using System;

namespace Assets.Model.Base.Common.Localization
{
    public class LocalizationPolicyEmptyString : ILocalizationPolicy
    {
        public LocalizationPolicyEmptyString()
        {
        }

        public string OnKeyNotFoundHandler(string key)
        {
            return String.Empty;
        }
    }
}
