/*
 * Runs a background worker thread that ticks once per second. On each tick that is not suspended,
 * it may start an asynchronous auto-refresh command, then normalizes the user inside an edit scope
 * and refreshes quests and alliance. A shared flag can switch off background server commands,
 * which blocks both auto-refresh and quest refresh. Dispose signals the stop event, waits for the
 * thread to exit and aborts any refresh still in flight.
 */
using System.Reflection;
using System.Threading;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Gameplay.AutoRefresh;
using Assets.Model.Base.Gameplay.Normalization;
using Assets.Model.Base.Network.GameServer;
using Assets.Model.Base.Network.HttpServer;

namespace Assets.Model.Base.Gameplay {
    public class UserThread : System.IDisposable {
        public const int TickMs = 1 * 1000;

        public const int AutoRefreshRetryTimeoutMs = 45 * 1000;
        private volatile TimeMeasurer _normalizationMeasurer = new TimeMeasurer(TickMs);
        /// <summary>
        /// Time gate for auto-refresh attempts, built with the 45000 ms retry timeout. Both
        /// measurers are reset when the thread leaves suspension.
        /// </summary>
        private volatile TimeMeasurer _autoRefreshMeasurer = new TimeMeasurer(AutoRefreshRetryTimeoutMs);

        public bool AutoRefreshEnabled { get; private set; }
        
        private bool _suspended;

        public bool Suspended
        {
            get { return _suspended; }
            set
            {
                _suspended = value;
                if (!_suspended)
                {
                    _autoRefreshMeasurer.ResetPassedTime();
                    _normalizationMeasurer.ResetPassedTime();
                }
            }
        }

        /// <summary>
        /// The worker thread reads this on each tick. Setting it false stops new auto-refreshes and
        /// quest refreshes from the next tick, while normalization and alliance refresh still run.
        /// </summary>
        public volatile bool BackgroundGameCmdAllowed = true;

        private static readonly ILog Log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        private ManualResetEvent _eventStop;
        private Thread _thread;
        /// <summary>
        /// Non-null while a refresh command is in flight, which blocks new attempts until the
        /// finished callback clears it.
        /// </summary>
        private volatile IHttpCmd _refreshCmd;

        public UserThread()
        {
            AutoRefreshEnabled = AppModel.Settings.GameServer.AutoRefreshEnabled;
            _eventStop = new ManualResetEvent(false);
            _thread = new Thread(ThreadProc) {IsBackground = true};
            _thread.Start();
        }

        public void Dispose()
        {
            // Copies the fields to locals and nulls them first, so a second Dispose skips the
            // join. The loop's null check also ends the thread if it wakes before seeing the
            // signal.
            var eventStop = _eventStop;
            var thread = _thread;
            if (eventStop != null && thread != null) {
                _eventStop = null;
                _thread = null;
                eventStop.Set();
                thread.Join();
            }

            var refresh = _refreshCmd;
            if (refresh != null)
            {
                _refreshCmd = null;
                refresh.Abort();
            }

            Log.InfoFormat("Disposed");
        }

        private void ThreadProc()
        {
            Log.InfoFormat("Started (auto_refresh = {0})", AutoRefreshEnabled);

            // Normalization runs before the first wait, so it happens at once on start. WaitOne
            // returns true once the stop event is set, which ends the loop.
            for (;;)
            {
                if (!Suspended)
                {
                    NormalizeUser();
                }

                if (_eventStop == null || _eventStop.WaitOne(TickMs)) break;
            }

            Log.InfoFormat("Stopped");
        }

        private void NormalizeUser()
        {
            // Any exception is only logged, so one failing tick does not stop the thread; the next
            // tick runs a second later.
            try {
                TryStartRefresh();

                using (var template = AppModel.EditUser())
                {
                    Normalizer.Normalize(template);
                    if (BackgroundGameCmdAllowed)
                    {
                        template.Quests.Refresh();
                    }
                    template.Alliance.RefreshAlliance();
                }
            }
            catch (System.Exception ex) {
                Log.Error("User thread excpetion", ex);
            }
        }

        private void TryStartRefresh()
        {
            if (!AutoRefreshEnabled)
            {
                return;
            }

            if (!BackgroundGameCmdAllowed)
            {
                return;
            }

            if (_refreshCmd != null)
            {
                return;
            }

            if (!_autoRefreshMeasurer.IsElapsed())
            {
                return;
            }

            _refreshCmd = new AutoRefreshCmd()
                .IfOk(IfRefreshOk)
                .IfError(IfRefreshError)
                .IfFinished(IfRefreshFinished);

            _refreshCmd.Execute();
        }

        /// <summary>
        /// Success and error call different measurer methods, so the wait before the next attempt
        /// may differ between the two outcomes. The finished callback runs separately to free the
        /// in-flight slot.
        /// </summary>
        private void IfRefreshOk(IGameCmd cmd)
        {
            _autoRefreshMeasurer.ResetPassedTime();
        }

        private void IfRefreshError(IGameCmd cmd)
        {
            _autoRefreshMeasurer.UpdateTicksCount();
        }

        private void IfRefreshFinished(IGameCmd cmd)
        {
            _refreshCmd = null;
        }
    }
}
