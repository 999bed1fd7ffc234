using System;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Network.GameServer.Dto;
using System.Reflection;


namespace Assets.Model.Base.Network.GameServer.Utils
{
    /// <summary>
    /// Tracks command state as Inactive, then Active, then Finishing, then Inactive again, and
    /// drops any callback that arrives out of order with a logged error.
    /// </summary>
    public class CmdNotifier<TCmd> where TCmd : ICmd
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly TCmd _cmd;

        CmdState _state;

        Action<TCmd> _onCancelled;
        Action<TCmd> _onStarting;
        Action<TCmd> _onOk;
        Action<TCmd> _onError;
        Action<TCmd> _onFinished;

        bool _enqueueToMainThread;


        public CmdNotifier(TCmd cmd)
        {
            _cmd = cmd;
            // Callbacks go through the main-thread queue only when the notifier was created on the
            // main thread.
            _enqueueToMainThread = AppModel.MainThread.IsCurrent;
        }

        public void SwitchToSyncMode()
        {
            _enqueueToMainThread = false;
        }

        /// <summary>
        /// Each callback can be set only once; a second set, or a null action, throws.
        /// </summary>
        public void SetOnCancelled(Action<TCmd> action)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            if (_onCancelled != null)
            {
                throw new InvalidOperationException("OnCancelled action is already set");
            }

            _onCancelled = action;
        }

        public void SetOnStarting(Action<TCmd> action)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            if (_onStarting != null)
            {
                throw new InvalidOperationException("OnStarting action is already set");
            }

            _onStarting = action;
        }

        public void SetOnOk(Action<TCmd> action)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            if (_onOk != null)
            {
                throw new InvalidOperationException("OnOk action is already set");
            }

            _onOk = action;
        }

        public void SetOnError(Action<TCmd> action)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            if (_onError != null)
            {
                throw new InvalidOperationException("OnError action is already set");
            }

            _onError = action;
        }

        public void SetOnFinished(Action<TCmd> action)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            if (_onFinished != null)
            {
                throw new InvalidOperationException("OnFinished action is already set");
            }

            _onFinished = action;
        }


        public void OnCancelled()
        {
            // Cancellation is only valid before the command starts, such as for a command still
            // waiting in the queue.
            if (_state != CmdState.Inactive)
            {
                Log.ErrorFormat("{0}: invalid command state {1}, OnCancelled() expected Inactive", _cmd.Tag, _state);
                return;
            }

            Dispatch(_onCancelled);
        }

        public void OnStarting()
        {
            if (_state != CmdState.Inactive)
            {
                Log.ErrorFormat("{0}: invalid command state {1}, OnStarting() expected Inactive", _cmd.Tag, _state);
                return;
            }

            _state = CmdState.Active;
            Dispatch(_onStarting);
        }

        public void OnOk()
        {
            if (_state != CmdState.Active)
            {
                Log.ErrorFormat("{0}: invalid command state {1}, OnOk() expected Active", _cmd.Tag, _state);
                return;
            }

            _state = CmdState.Finishing;
            Dispatch(_onOk);
        }

        public void OnError()
        {
            if (_state != CmdState.Active)
            {
                Log.ErrorFormat("{0}: invalid command state {1}, OnError() expected Active", _cmd.Tag, _state);
                return;
            }

            _state = CmdState.Finishing;
            Dispatch(_onError);
        }

        public void OnFinished()
        {
            if (_state != CmdState.Finishing)
            {
                Log.ErrorFormat("{0}: invalid command state {1}, OnFinished() expected Finishing", _cmd.Tag, _state);
                return;
            }

            _state = CmdState.Inactive;
            Dispatch(_onFinished);
        }


        void Dispatch(Action<TCmd> action)
        {
            if (action == null)
            {
                return;
            }

            try
            {
                // When called off the main thread, the callback is queued to the main thread
                // instead of running here.
                if (_enqueueToMainThread && !AppModel.MainThread.IsCurrent)
                {
                    var queue = AppModel.MainThread.EventQueue;

                    // With no event queue, the callback is dropped and an error is logged.
                    if (queue == null)
                    {
                        Log.ErrorFormat("{0}: notifier queue is null", _cmd.Tag);
                        return;
                    }

                    queue.Enqueue(_cmd.Tag, action, _cmd);
                    return;
                }

                action(_cmd);
            }
            catch (Exception ex)
            {
                Log.Error(string.Format("{0}: notification error - {1}", _cmd.Tag, ex.Message), ex);
            }
        }
    }
}
