/*
 * Gives Property an extension form of the typed lookup, so callers can write p.TryGetProperty(out
 * typed) with T taken from the out argument.
 */
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.Views.Common.Binding.Core.Helpers
{
    public static class PropertyExtensions
    {
        /// <summary>
        /// PropertiesHelper.TryGetProperty called on the property.
        /// </summary>
        public static bool TryGetProperty<T>(this Property p, out Property<T> result)
        {
            return PropertiesHelper.TryGetProperty(p, out result);
        }
    }
}
