/*
 * Contract for choosing the string returned for a localization key that was not found.
 */
namespace Assets.Model.Base.Common.Localization
{
    public interface ILocalizationPolicy
    {
        string OnKeyNotFoundHandler(string key);
    }
}
