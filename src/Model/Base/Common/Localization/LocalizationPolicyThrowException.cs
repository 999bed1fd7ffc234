/*
 * Key-not-found policy that never returns; it throws LocalizationKeyNotFound carrying the missing
 * key.
 */
namespace Assets.Model.Base.Common.Localization
{
    class LocalizationPolicyThrowException : ILocalizationPolicy
    {
        public LocalizationPolicyThrowException(){}
        public string OnKeyNotFoundHandler(string key)
        {
            throw new LocalizationKeyNotFound(key);
        }
    }
}
