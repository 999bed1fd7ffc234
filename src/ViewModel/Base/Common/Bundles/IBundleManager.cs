/*
 * Bundle loading lifecycle: Initialize pairs with Uninitialize, SetLocale takes a CultureInfo,
 * Load reports through a progress event, and Progress exposes a float.
 */
using System.Globalization;
using Assets.Model.Base.Common;

namespace Assets.ViewModel.Base.Common.Bundles {
    public interface IBundleManager {
        void Initialize();
        void Uninitialize();

        void SetLocale(CultureInfo culture);
        void Load(GlobalEventGameLoadingProgress progressEvent);

        float Progress { get; }
    }
}
