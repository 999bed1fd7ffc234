/*
 * Acts as the app's root Unity component. It routes engine lifecycle events (awake, start, pause,
 * quit, scene loads) to the model and view-model layers, and starts tracking, analytics and push
 * services during start. Scene changes go through SwitchToScene, which pushes the caller's
 * callback on a stack. ProcessSceneSwitching, LoadAllScenes or OnSceneLoaded later pops and calls
 * that callback once the target scene is shown. The main, UI and map scenes are loaded together,
 * then swapped by toggling their root objects active instead of being reloaded. Static accessors
 * reach the base class's Instance to expose the bundle and web texture managers.
 */
using Assets.Model.Base;
using Assets.Model.Base.Common;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Login;
using Assets.Model.Base.Network.HttpServer.Caching;
using Assets.Views.Base.Common.Bundles;
using Assets.Views.Base.Common.Misc;
using Assets.Views.Base.Common.WebTexture;
using Assets.Views.Common.Utils;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Common;
using Assets.ViewModel.Base.Common.Bundles;
using Assets.ViewModel.Base.Common.Config;
using Assets.Views.Common;
using Assets.Dependencies;
using Assets.Dependencies.Advertising;
using Assets.Dependencies.Build;
using Assets.Dependencies.Helpers;
using Assets.Dependencies.Notifications;
using Assets.Dependencies.Storages;
using Assets.Model.Base.Common.Advertising;
using Assets.ViewModel.Base.Common.Navigation;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

using UnityEngine.SceneManagement;
using UnityEngine;

using com.adjust.sdk;

// ReSharper disable once CheckNamespace


namespace Assets.Views.Base
{
    public partial class AppView : AppViewBase, IAppView
    {
        #region Constants

        /// <summary>
        /// Scenes are loaded by these names through SceneManager, so each named scene has to be in
        /// the build for LoadScene to find it.
        /// </summary>
        public const String LoadingSceneName = "LoadingScene";
        public const String MainSceneName = "MainScene";
        public const String MapSceneName = "MapScene";
        public const String UiSceneName = "UIScene";
        /// <summary>
        /// OnAwake renames the GameObject to this value, and the same value is passed to
        /// UrlProcessing.Init together with OnUrlRecived.
        /// </summary>
        public const String ObjectName = "_AppView";

        #endregion Constants

        #region Interface implementation

        /// <summary>
        /// The explicit interface member hands the serialized bundle manager to view-model code
        /// that only knows IAppView.
        /// </summary>
        Assets.ViewModel.Base.Common.Bundles.IBundleManager IAppView.Bundles => _bundles;

        #endregion Interface implementation

        #region Fields

        /// <summary>
        /// Passed unchanged to AppViewModel.Init in OnStart.
        /// </summary>
        public AppConfig AppConfig;

        /// <summary>
        /// Editing this in the inspector runs UpdateAppSettings, which sets
        /// UserReadContext.DisableUserValidation to the inverse of this flag.
        /// </summary>
        [ObservableProperty(EditedCallbackName = "UpdateAppSettings")]
        public Boolean UserValidation = true;

        public Int32 AnimationEnableRamLimit;
        /// <summary>
        /// Copied into the static BundleManager.DisableBundlesLoad by UpdateAppSettings, once at
        /// start and again on each inspector edit.
        /// </summary>
        [ObservableProperty(EditedCallbackName = "UpdateAppSettings")]
        public Boolean DisableLoadBundles = false;

        /// <summary>
        /// Sets the UI root size at start and through UpdateScreenSettings, and answers the HD mode
        /// queries.
        /// </summary>
        private readonly ScreenManager _screen = new ScreenManager();
        /// <summary>
        /// Callbacks waiting for a requested scene to show. SwitchToScene pushes one and exactly
        /// one switching path pops and calls it, so a completed switch leaves the stack as it was.
        /// </summary>
        private readonly Stack<Action> _sceneLoadedCallbacks = new Stack<Action>();
        /// <summary>
        /// Makes InitViewManagers run its work at most once per instance.
        /// </summary>
        private Boolean _isViewManagersInitDone;
        /// <summary>
        /// UTC time of the last pause. It stays null until the first pause and is cleared again
        /// when the resume measures it.
        /// </summary>
        private DateTime? _suspendedAt;
        /// <summary>
        /// Until OnStart sets this, OnApplicationPause and OnApplicationQuit leave the view model
        /// alone.
        /// </summary>
        private Boolean _started;

        #region Serializable private fields

        [SerializeField]
        protected WebTextureManager _webTextures;

        [SerializeField]
        protected BundleManager _bundles;

        #endregion Serializable private fields

        #endregion Fields

        #region Static properties

        /// <summary>
        /// Both accessors return null while no instance exists. The cast assumes the singleton is
        /// an AppView.
        /// </summary>
        public static BundleManager Bundles { get { return Instance == null ? null : ((AppView)Instance)._bundles; } }
        public static WebTextureManager WebTextures { get { return Instance == null ? null : ((AppView)Instance)._webTextures; } }

        #endregion

        #region AppViewBase overrides

        /// <summary>
        /// The base class calls this right after enabling logging and before the main thread is set
        /// up, so the app start is reported first.
        /// </summary>
        protected override void OnPreAwake()
        {
            AppModel.Advertising.ReportAppStart();
        }

        protected override void OnAwake()
        {
            gameObject.name = ObjectName;
            // Only build configurations whose name contains the text Devel turn the FPS counter
            // on; the flag controls nothing else here.
            Boolean isCameraNeeded = BuildSettings.CurrentConfig.Name.Contains("Devel");

            var fpsCounter = GetComponentInChildren<FPSCounter>();
            if (fpsCounter)
            {
                fpsCounter.enabled = isCameraNeeded;
            }

            // Subscribing in Awake means scene loads requested from Start onward already reach
            // OnSceneLoaded.
            SceneManager.sceneLoaded += OnSceneLoaded;
            AppViewModel.OnSceneSwitched += AppViewModelOnOnSceneSwitched;
        }

        protected override void OnStart()
        {
            _started = true;
            _screen.SetUIRootSize();

            CloudStorage.Init();

            // Initializing viewmodels and Deeplinks
            UrlProcessing.Init(ObjectName, OnUrlRecived);
            LocalNotifications.Init();

            // The model is initialized before the view model, which receives this view and the
            // inspector AppConfig.
            AppModel.Init();
            AppViewModel.Init(this, AppConfig);

            // External services init tasks
            Dependencies.Advertising.MobileAppTracking.MobileAppTrackingPlugin.Init();

            // Google Analytics
            GoogleAnalyticsPlugin.Init();

            var environment = BuildSettings.IsSandboxModeEnabled ? AdjustEnvironment.Sandbox : AdjustEnvironment.Production;
            // The Adjust token is looked up by build type. A build type missing from the table
            // gets an empty token instead of a KeyNotFoundException.
            var token = AdvertisingManager.ApplicationAdjustTokens.ContainsKey(BuildSettings.AdjustBuildType) ? AdvertisingManager.ApplicationAdjustTokens[BuildSettings.AdjustBuildType] : string.Empty;

            var adjConfig = new AdjustConfig(token, environment);

            adjConfig.setStartAutomatically(true);
            adjConfig.setLogLevel(AdjustLogLevel.Verbose);

            Adjust.start(adjConfig);

            // Applies the inspector flags once at start. Later edits reapply them through the
            // ObservableProperty callback.
            UpdateAppSettings();

            // Push notifications support
            PushNotifications.AddRegisteredCallback(delegate(string deviceToken)
                {
                    Log.InfoFormat("Push notification token received: {0}", deviceToken);

                    if (AppModel.Settings.Device != null)
                    {
                        AppModel.Settings.Device.PushNotificationsToken = deviceToken;
                    }

                    // Each link of the chain is null-checked, because the token can arrive before
                    // settings or login are in place.
                    if (AppModel.Settings.AuthServer != null && AppModel.Settings.AuthServer.Credentials != null && AppModel.Settings.AuthServer.Credentials.IsAuthenticated)
                    {
                        AppModel.Settings.AuthServer.Credentials.Validate("AppView.TokenRecieved");
                        var command = new SetDeviceTokenAuthCmd(deviceToken);
                        command.Execute();
                    }
                }
            );

            PushNotifications.AddNotificationLoadeCallback(AppModel.Analytics.TrackNotificationAtMomemt);
            // Registration is requested only after both callbacks are added.
            PushNotifications.RegisterNotificationToken();

            // The coroutine starts the view model one frame later, not during this Start call.
            StartCoroutine(StartAppViewModel());
        }

        #endregion AppViewBase overrides

        #region MonoBehaviour interface copy

        public void Restart()
        {
            Start();
        }

        protected void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            // The enum is cast from the build index, so SceneId values must match the scene order
            // in the build settings.
            var sceneId = (SceneId)scene.buildIndex;
            Log.Info("OnLevelWasLoaded " + sceneId);
            // Only the loading scene releases a pending callback: the switches to the other
            // scenes release theirs themselves, so other loaded scenes leave the stack untouched.
            if (sceneId == SceneId.Loading)
            {
                if (_sceneLoadedCallbacks.Count > 0)
                {
                    _sceneLoadedCallbacks.Pop()();
                }
            }
        }

        /// <summary>
        /// Pausing suspends the view model and records the time. On resume, a pause longer than
        /// AppModel.Settings.MaxNoRestartPause restarts the view model instead of resuming it.
        /// Example: with a 10-minute limit, a 12-minute pause restarts and a 3-minute pause
        /// resumes.
        /// </summary>
        protected void OnApplicationPause(Boolean pauseStatus)
        {
            Log.Info("OnApplicationPause: " + pauseStatus);
            if (!_started) { return; }

            if (pauseStatus)
            {
                AppViewModel.Suspend();
                _suspendedAt = DateTime.UtcNow;
            }
            else
            {
                // A resume with no recorded pause skips the restart check and resumes.
                TimeSpan? suspentTime = null;
                if (_suspendedAt != null)
                {
                    suspentTime = DateTime.UtcNow - _suspendedAt.Value;
                    // Cleared so a second resume event cannot measure from the same pause again.
                    _suspendedAt = default(DateTime?);
                    Log.InfoFormat("Suspended for {0} (max without restart {1})", suspentTime, AppModel.Settings.MaxNoRestartPause);
                    if (suspentTime != null && suspentTime > AppModel.Settings.MaxNoRestartPause)
                    {
                        AppViewModel.Restart();
                        return;
                    }
                }

                AppViewModel.Resume();
            }
        }

        protected void OnApplicationQuit()
        {
            Log.Info("OnApplicationQuit");

            // Bundles are released whether or not the view has started. Only stopping the view
            // model depends on _started.
            if (_bundles != null)
            {
                _bundles.Uninitialize();
            }

            if (!_started)
            {
                Log.Warn("OnApplicationQuit: AppView has not started yet... ignoring AppViewModel updating");
                return;
            }

            AppViewModel.Stop();
        }

        #endregion MonoBehaviour interface copy

        /// <summary>
        /// The view model handles the warning first. Views then get MemoryWarningData through the
        /// static event queue, and all UI panels are refreshed last.
        /// </summary>
        public void MemoryWarningRecieved(String message)
        {
            Log.Info("MemoryWarningRecieved: " + message);

            AppViewModel.HandleMemoryWarning();

            StaticEvent.DispatchEnqueue(default(MemoryWarningData));

            UIPanel.RefreshAll();
        }

        public void OnUrlRecived(String fullUrl)
        {
            Log.Info("OnUrlRecived: " + fullUrl);
            // Every deep link is reported. Only a link whose query string has a non-empty r
            // parameter restarts the view model: ?r=1 restarts, while ?r= or ?x=1 does not.
            AppModel.Advertising.ReportDeeplinkLaunch();

            if (!String.IsNullOrEmpty(UrlProcessing.ParseQueryString(fullUrl).Get("r")))
            {
                AppViewModel.Restart();
            }
        }

        /// <summary>
        /// Dispatched to the views after the view model has handled a memory warning.
        /// </summary>
        public struct MemoryWarningData
        {
        }

        #region Screen size management

        /// <summary>
        /// Applies the design size to the UI root again, for a root that comes up after start.
        /// </summary>
        public static void UpdateScreenSettings()
        {
            if (Instance != null)
            {
                ((AppView)Instance)._screen.SetUIRootSize();
            }
        }

        public Boolean IsHdModeSupported { get { return _screen.IsHdModeSupported; } }
        public Boolean IsHdModeSwitchable { get { return _screen.IsHdModeSwitchable; } }
        public Boolean IsHdModeEnabled { get { return _screen.IsHdModeEnabled; } }

        #endregion Screen size management

        #region Scene switching

        /// <summary>
        /// The callback is pushed before switching, because for an already loaded main or map scene
        /// ProcessSceneSwitching pops and calls it at once. A callback left from an earlier switch
        /// only causes a warning and stays below the new one.
        /// </summary>
        public void SwitchToScene(SceneId targetSceneId, Action onTargetSceneLoaded)
        {
            Log.Info("Switching to scene: " + targetSceneId);

            if (_sceneLoadedCallbacks.Count != 0)
            {
                Log.Warn("Previous scene switching callbacks have not been called but new switching is requested");
            }
            _sceneLoadedCallbacks.Push(onTargetSceneLoaded);

            ProcessSceneSwitching(targetSceneId);
        }


        /// <summary>
        /// Loading replaces everything with the loading scene and leaves the callback to
        /// OnSceneLoaded. Sector toggles roots if the main scene is loaded, and otherwise loads all
        /// scenes. Map toggles roots when the map scene is loaded.
        /// </summary>
        private void ProcessSceneSwitching(SceneId targetSceneId)
        {
            switch (targetSceneId)
            {
                case SceneId.Loading:
                    {
                        SceneManager.LoadScene(LoadingSceneName);
                        break;
                    }

                case SceneId.Sector:
                    {
                        if (SceneManager.GetSceneByName(MainSceneName).isLoaded)
                        {
                            ActivateSceneRoots(MainSceneName);
                            DeactivateSceneRoots(MapSceneName);

                            _sceneLoadedCallbacks.Pop()();
                        }
                        else
                        {
                            StartCoroutine(LoadAllScenes());
                        }
                        break;
                    }

                case SceneId.Map:
                    {
                        if (SceneManager.GetSceneByName(MapSceneName).isLoaded)
                        {
                            ActivateSceneRoots(MapSceneName);
                            DeactivateSceneRoots(MainSceneName);

                            _sceneLoadedCallbacks.Pop()();
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Loads the main scene alone, which drops every other scene including the loading scene,
        /// then adds UI and map additively, freeing unused assets in between. The final one-frame
        /// yield lets the additive loads finish before the callback runs. UICamera updates stay off
        /// from the UI load until after the callback.
        /// </summary>
        private IEnumerator LoadAllScenes()
        {
            SceneManager.LoadScene(MainSceneName, LoadSceneMode.Single);
            yield return Resources.UnloadUnusedAssets();
            SceneManager.LoadScene(UiSceneName, LoadSceneMode.Additive);
            UICamera.UpdateDisabled = true;
            yield return Resources.UnloadUnusedAssets();
            SceneManager.LoadScene(MapSceneName, LoadSceneMode.Additive);

            yield return null;

            _sceneLoadedCallbacks.Pop()();

            UICamera.UpdateDisabled = false;
        }

        #endregion Scene switching management

        /// <summary>
        /// Casts Instance with no null check, so it may only be called once the AppView exists.
        /// Calls after the first return at once.
        /// </summary>
        public static void InitViewManagers()
        {
            var view = (AppView)Instance;
            if (view._isViewManagersInitDone)
            {
                return;
            }

            view._isViewManagersInitDone = true;

            InitBundleManager();
        }

        #region Private static methods

        private static void ActivateSceneRoots(String sceneName)
        {
            SetActiveFlagForSceneRoots(sceneName, true);
        }

        private static void DeactivateSceneRoots(String sceneName)
        {
            SetActiveFlagForSceneRoots(sceneName, false);
        }

        private static IEnumerator StartAppViewModel()
        {
            yield return null;
            AppViewModel.Start();
        }

        /// <summary>
        /// Toggles every root object of the named scene except those carrying a UIDrawCall, which
        /// keep their current state.
        /// </summary>
        private static void SetActiveFlagForSceneRoots(String sceneName, Boolean value)
        {
            var sceneRoots = SceneManager.GetSceneByName(sceneName).GetRootGameObjects();

            for (int i = 0; i < sceneRoots.Length; i++)
            {
                if (sceneRoots[i].GetComponent<UIDrawCall>() != null) continue;
                sceneRoots[i].SetActive(value);
            }
        }

        // Constant callback for Managing some actions on particular Scene Switch events
        private static void AppViewModelOnOnSceneSwitched(SceneId sceneId)
        {
            Log.Info("OnLevelWasLoaded " + sceneId);
        }

        /// <summary>
        /// CheckCurrent runs first to verify the main thread. It returns without effect when there
        /// is no instance or bundle manager; otherwise it initializes, then starts loading under
        /// the BundlesLoading progress stage.
        /// </summary>
        private static void InitBundleManager()
        {
            AppModel.MainThread.CheckCurrent();
            if (Bundles == null) { return; }
            Bundles.Initialize();
            Bundles.Load(GlobalEventGameLoadingProgress.BundlesLoading);
        }

        #endregion Private static methods

        #region WizardMethods

        /// <summary>
        /// Available as an item in the component's context menu.
        /// </summary>
        [ContextMenu("Restart Game")]
        public void RestartViewModel()
        {
            AppViewModel.Restart();
        }

        /// <summary>
        /// Named as the edit callback in the ObservableProperty attributes. It copies both
        /// inspector flags into the static switches they control.
        /// </summary>
        private void UpdateAppSettings()
        {
            UserReadContext.DisableUserValidation = !UserValidation;
            BundleManager.DisableBundlesLoad = DisableLoadBundles;
        }

        #endregion WizardMethods
    }
}
