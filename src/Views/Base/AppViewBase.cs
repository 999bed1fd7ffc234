/*
 * Serves as the engine-facing base for the app view. It drives the singleton's awake, start and
 * update stages, does shared global setup, and offers OnPreAwake, OnAwake and OnStart as hooks for
 * the derived view. Awake enables logging, runs OnPreAwake, sets up the main thread, frame rate,
 * cache path and localizer, and then runs OnAwake. Each frame it drains the model's main-thread
 * event queues and the view model's refresh queue, and logs a warning at spaced intervals while
 * syncing keeps failing. Touch begin and end events are passed to FPSManager with the current
 * touch count.
 */
using System;
using System.Globalization;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Common.Settings;
using Assets.Model.Base;
using Assets.Model.Base.Network.HttpServer.Caching;
using Assets.Common.PerformanceProfiler;
using Assets.Views.Base.Common.Misc;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Common.Misc;
using Assets.ViewModel.Base.Common.Navigation;
using UnityEngine;

namespace Assets.Views.Base
{
    public class AppViewBase : SingletonBehavior<AppViewBase>
    {
        #region Constants

        protected static readonly ILog Log = LogManager.GetLogger("AppView");
        /// <summary>
        /// Warnings start once waiting reaches Max plus one Period (0.4 s) and repeat each further
        /// Period (0.1 s).
        /// </summary>
        private const Single WaitingTooLongTimeMax = 0.3f;
        private const Single WaitingTooLongTimePeriod = 0.1f;

        #endregion

        #region Fields

        public Boolean EnableLocalization = true;
        public Boolean ActivateWizard;
        public Boolean EnableFormAnimation = true;

        private Single _waitingUserContextTime;
        private Int32 _waitingWarnedTimes;

        #endregion Fields

        #region Callbacks

        // Some tasks at the end of MonoBeaviour#Awake()
        protected virtual void OnAwake()
        {
        }

        // Some tasks before doing MonoBeaviour#Awake()
        protected virtual void OnPreAwake()
        {
        }

        // Some tasks right after doing MonoBeaviour#Start()
        protected virtual void OnStart()
        {
        }

        #endregion Callbacks

        #region SingletonBehavior overrides

        /// <summary>
        /// Sealed, so derived views hook in through OnPreAwake and OnAwake and cannot change this
        /// order.
        /// </summary>
        protected sealed override void OnAwaking()
        {
            LogManager.Enable();

            OnPreAwake();

            Log.Info("Awake");

            // Done before OnAwake, so the derived view's awake code runs after main-thread setup.
            AppModel.MainThread.InitOnMainThread();

            // Global params
            Application.backgroundLoadingPriority = ThreadPriority.Low;

            // Sync setting
            QualitySettings.vSyncCount = 0;
            // With vSync switched off above, this cap of 30 sets the frame rate.
            Application.targetFrameRate = 30;

            #region LOGING

            Int32 targetFrameRate = Application.targetFrameRate;
            Log.Info("Frame Rate: " + (targetFrameRate == 0 ? "unlimited" : targetFrameRate.ToString(CultureInfo.InvariantCulture)));

            // Temp cache path
            HttpCache.TempFolderPath = Application.temporaryCachePath;

            #endregion LOGING

            // An existing localizer is kept. One is created only if localization is enabled and
            // none exists yet.
            if (EnableLocalization && Localizer.Instance == null)
            {
                AppViewModel.InitLocalizer(null);
            }

            FormController.EnableFormAnimation = EnableFormAnimation;

            OnAwake();
        }

        protected override void OnStarting()
        {
            Log.Info("Start");

            OnStart();
        }

        protected override void OnUpdating()
        {
            // && binds tighter than ||, so a frame counts as synced when both queues drained, or
            // when the model is inactive. The refresh queue is tried only after the event queues
            // succeed.
            Boolean isSynced = AppModel.MainThread.TryDispatchEventQueuesOnMainThread() && AppViewModel.RefreshQueue.TryRefresh() || !AppModel.IsActive;
            UpdateSyncView(isSynced);

            for (Int32 i = 0; i < Input.touchCount; i++)
            {
                Touch touch = Input.GetTouch(i);
                if (touch.phase == TouchPhase.Began)
                {
                    FPSManager.AddTouchEvent(Input.touchCount);
                }
                if (touch.phase == TouchPhase.Ended)
                {
                    FPSManager.RemoveTouchEvent(Input.touchCount);
                }
            }
        }

        #endregion SingletonBehavior overrides

        private void UpdateSyncView(Boolean success)
        {
            if (success)
            {
                // UI Updating problem is only if WaitingTooLongTime is big enough
                _waitingUserContextTime = 0;
                _waitingWarnedTimes = 0;
            }
            else
            {
                _waitingUserContextTime += Time.deltaTime;
                if (_waitingUserContextTime < WaitingTooLongTimeMax)
                {
                    // Waiting is too short - do nothing
                    return;
                }

                // Example: after 0.55 s without a sync, warningN = (0.55 - 0.3) / 0.1 = 2 after
                // truncation. If one warning was logged so far, a second is logged now and the
                // count becomes 2.
                var warningN = (Int32)((_waitingUserContextTime - WaitingTooLongTimeMax) / WaitingTooLongTimePeriod);
                if (warningN <= _waitingWarnedTimes)
                {
                    // Waiting is normal - do nothing
                    return;
                }
                _waitingWarnedTimes = warningN;

                // Waiting is too long
                Log.WarnFormat("UI waits for UserContext too long, time = {0}", _waitingUserContextTime);
            }
        }
    }
}
