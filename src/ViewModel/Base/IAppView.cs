/*
 * Application view contract: three read-only HD mode flags, a scene switch that takes an onLoaded
 * callback, and access to the bundle manager.
 */
using System;
using Assets.ViewModel.Base.Common.Bundles;

namespace Assets.ViewModel.Base {
    public interface IAppView {
        bool IsHdModeSupported { get; }
        bool IsHdModeSwitchable { get; }
        bool IsHdModeEnabled { get; }
        void SwitchToScene(SceneId sceneId, Action onLoaded);
        IBundleManager Bundles { get; }
    }
}
