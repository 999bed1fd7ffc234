using System;
using System.Reflection;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Gameplay;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Common.Contextes
{
    /// <summary>
    /// Refreshes run through AppViewModel.RefreshQueue. While a refresh is pending, new dirty flags
    /// merge into it instead of queueing another.
    /// </summary>
    public abstract class RefreshableContext : Context
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        protected RefreshableContextSubscriber Subscriber;
        private bool _initialized;

        private bool _enabled;

        private readonly ContextChildren _children;
        private readonly Action<UserReadContext> _refreshImplDelegate;

        private RefreshableMask _mask;
        private bool _fakeMode;

        protected RefreshableContext()
        {
            Subscriber = new RefreshableContextSubscriber(MarkAsDirtyByEvent);
            _children = new ContextChildren(this);
            // Cached once, so every Enqueue and Dequeue passes the same instance and no delegate
            // is allocated per call.
            _refreshImplDelegate = RefreshImpl;
        }

        protected virtual void Initialize(UserReadContext user)
        {
        }

        protected virtual void Subscribe(UserReadContext user)
        {
        }

        protected virtual void Refresh(UserReadContext user)
        {
        }

        protected virtual void RefreshOnNormalized(UserReadContext user)
        {
            Refresh(user);
        }

        protected virtual void RefreshFake()
        {
        }

        protected virtual void OnEnabled()
        {
        }

        protected virtual void OnDisabled()
        {
        }

        protected virtual void EnableChildren()
        {
            _children.Enable();
        }

        protected virtual void DisableChildren()
        {
            _children.Disable();
        }

        protected void MarkAsDirty()
        {
            MarkAsDirty(RefreshableMask.Empty, false);
        }

        protected void MarkAsDirtyAndResubscribe()
        {
            MarkAsDirty(RefreshableMask.Empty, true);
        }

        public sealed override bool Enabled
        {
            get { return _enabled; }
        }

        protected sealed override void EnableImpl()
        {
            Assets.Model.Base.AppModel.MainThread.CheckCurrent();
            if (_enabled)
                return;

            _enabled = true;
            // FirstRefresh makes the queued refresh call Initialize, once per instance, and
            // Subscribe on every enable.
            _mask = RefreshableMask.FirstRefresh;

            AppViewModel.RefreshQueue.Enqueue(_refreshImplDelegate);
            OnEnabled();
            EnableChildren();
        }

        protected sealed override void DisableImpl()
        {
            Assets.Model.Base.AppModel.MainThread.CheckCurrent();
            if (!_enabled)
                return;

            _enabled = false;

            // _mask is not reset here; RefreshImpl skips a pass that runs while disabled, and a
            // new enable overwrites the mask.
            AppViewModel.RefreshQueue.Dequeue(_refreshImplDelegate);
            // Unsubscribing keeps model events from reaching a disabled context;
            // MarkAsDirtyByEvent would only log them.
            Subscriber.Unsubscribe();
            DisableChildren();
            OnDisabled();
        }

        private void MarkAsDirty(RefreshableMask mask, bool resubscribe)
        {
            Assets.Model.Base.AppModel.MainThread.CheckCurrent();
            // Unlike the event path, a disabled context ignores this without logging.
            if (!_enabled)
                return;

            if (!resubscribe)
                mask |= RefreshableMask.MarkAsDirty;
            else
            {
                // FirstRefresh makes the next pass call Subscribe again; Initialize is not
                // repeated.
                Subscriber.Unsubscribe();
                mask |= RefreshableMask.MarkAsDirty | RefreshableMask.FirstRefresh;
            }

            EnqueueRefresh(mask);
        }

        private void MarkAsDirtyByEvent(RefreshableMask mask)
        {
            Assets.Model.Base.AppModel.MainThread.CheckCurrent();
            if (mask == RefreshableMask.Empty)
            {
                Log.ErrorFormat("{0} - MarkAsDirty() is called with empty mask", GetType().Name);
                return;
            }

            if (!_enabled)
            {
                Log.ErrorFormat("{0} - MarkAsDirty() is called for disabled context by event\nFlag: {1}", GetType().Name, mask);
                return;
            }

            EnqueueRefresh(mask);
        }

        private void EnqueueRefresh(RefreshableMask mask)
        {
            // A non-empty mask means a refresh is already queued, so the flags are only merged.
            if (_mask != RefreshableMask.Empty)
            {
                _mask |= mask;
                return;
            }

            _mask = mask;
            AppViewModel.RefreshQueue.Enqueue(_refreshImplDelegate);
        }

        private void RefreshImpl(UserReadContext user)
        {
            Assets.Model.Base.AppModel.MainThread.CheckCurrent();
            var mask = _mask;
            if (mask == RefreshableMask.Empty)
            {
                Log.ErrorFormat("{0} - Refresh() is called but mask is empty", GetType().Name);
                return;
            }

            // Cleared before refreshing, so a MarkAsDirty during Refresh queues a new pass.
            _mask = RefreshableMask.Empty;
            
            if (!_enabled)
            {
                // A pending first refresh is expected after a quick enable and disable; any other
                // flags here are logged as errors.
                if ((mask & RefreshableMask.FirstRefresh) == 0) {
                    Log.ErrorFormat("{0} - Refresh() is called in disabled state but mask does not contain FirstRefresh flag", GetType().Name);
                }
                return;
            }

            if ((mask & RefreshableMask.FirstRefresh) != 0)
            {
                // Without a user there is no Initialize or Subscribe. Fake mode lasts until a
                // FirstRefresh arrives with a user.
                if (user == null)
                    _fakeMode = true;
                else
                {
                    _fakeMode = false;
                    if (!_initialized)
                    {
                        Initialize(user);
                        _initialized = true;
                    }
                    Subscribe(user);
                }
            }

            if (_fakeMode || user == null)
            {
                RefreshFake();
            }
            else if (mask != RefreshableMask.EventOnNormalized)
            {
                Refresh(user);
            }
            else
            {
                // Taken only when the mask is exactly EventOnNormalized; combined with any other
                // flag, it gives a full Refresh.
                RefreshOnNormalized(user);
            }
        }
    }
}
