/*
 * A set of handlers that can be safely changed while it is being dispatched. Outside a dispatch,
 * Add and Remove go straight to _handlers through DirectModifier. Dispatch swaps in
 * DeferredModifier, which records changes in _added and _removed and switches to EmptyDispatcher,
 * so handlers removed mid-loop are skipped for the rest of that pass. When the outermost Dispatch
 * ends, the pending changes are applied and both strategies are reset. The strategy objects are
 * static and stateless and act on the collection passed to them.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Common.Misc;

namespace Assets.Model.Base.Common.Events
{
    public class EventHandlerCollection<THandler>
    {
        private readonly HashSet<THandler> _handlers;
        private readonly HashSet<THandler> _added;
        private readonly HashSet<THandler> _removed;
        /// <summary>
        /// Current dispatch strategy. Normal calls every handler; Empty skips those that are
        /// pending removal.
        /// </summary>
        private IDispatcher _dispatcher = NormalDispatcherInstance;
        private IModifier _modifier = DirectModifierInstance;
        /// <summary>
        /// Counts Dispatch calls in progress, including nested ones.
        /// </summary>
        private int _dispatchDepth;
        private static readonly NormalDispatcher NormalDispatcherInstance = new NormalDispatcher();
        private static readonly EmptyDispatcher EmptyDispatcherInstance = new EmptyDispatcher();
        private static readonly DirectModifier DirectModifierInstance = new DirectModifier();
        private static readonly DeferredModifier DeferredModifierInstance = new DeferredModifier();
        private static readonly ILog Log = LogManager.GetLogger("EventHandlerCollection");

        public EventHandlerCollection(IEqualityComparer<THandler> comparer = null)
        {
            _handlers = new HashSet<THandler>(comparer);
            _added = new HashSet<THandler>(comparer);
            _removed = new HashSet<THandler>(comparer);
        }

        public void Dispatch(Action<THandler> action)
        {
            // Set before the loop so that Add or Remove called from a handler is deferred.
            // Changing _handlers while it is being enumerated would make the HashSet enumerator
            // throw InvalidOperationException.
            _modifier = DeferredModifierInstance;
            Interlocked.Increment(ref _dispatchDepth);

            try
            {
                DispatchHandlers(action);
            }
            finally
            {
                // Only the last dispatch to end applies the changes, so one started from inside a
                // handler leaves the outer loop's set untouched.
                if (Interlocked.Decrement(ref _dispatchDepth) == 0)
                {
                    // A handler is never in both pending sets, because each deferred Add or Remove
                    // takes it out of the other set, so applying adds before removes cannot change
                    // the result.
                    AddDeferredHandlers();
                    RemoveDeferredHandlers();

                    _modifier = DirectModifierInstance;
                    _dispatcher = NormalDispatcherInstance;
                }
            }
        }

        private void DispatchHandlers(Action<THandler> action)
        {
            // Handlers added during this pass wait in _added and are not called until the next
            // Dispatch.
            foreach (var handler in _handlers)
            {
                try
                {
                    // A throwing handler is logged and the loop moves on to the next handler.
                    _dispatcher.Dispatch(this, action, handler);
                }
                catch (Exception e)
                {
                    Log.Error($"{e.Message}: handler thrown exception", e);
                }
            }
        }

        private void AddDeferredHandlers()
        {
            foreach (var handler in _added)
            {
                _handlers.Add(handler);
            }
            _added.Clear();
        }

        private void RemoveDeferredHandlers()
        {
            foreach (var handler in _removed)
            {
                _handlers.Remove(handler);
            }
            _removed.Clear();
        }

        public bool Any()
        {
            return _handlers.Count > 0;
        }

        public void Add(THandler handler)
        {
            _modifier.Add(this, handler);
        }

        /// <summary>
        /// Skipped when the handler is neither in _handlers nor pending addition.
        /// </summary>
        public void Remove(THandler handler)
        {
            // During a dispatch, a handler added earlier in the same pass passes this check
            // through _added, so the later Remove cancels the pending add.
            if (_handlers.Contains(handler) || _added.Contains(handler))
            {
                _modifier.Remove(this, handler);
            }
        }

        private interface IModifier
        {
            void Add(EventHandlerCollection<THandler> collection, THandler handler);
            void Remove(EventHandlerCollection<THandler> collection, THandler handler);
        }

        private interface IDispatcher
        {
            void Dispatch(EventHandlerCollection<THandler> collection, Action<THandler> action, THandler handler);
        }

        private class NormalDispatcher : IDispatcher
        {
            public void Dispatch(EventHandlerCollection<THandler> collection, Action<THandler> action, THandler handler)
            {
                action.NullSafeInvoke(handler);
            }
        }

        private class EmptyDispatcher : IDispatcher
        {
            public void Dispatch(EventHandlerCollection<THandler> collection, Action<THandler> action, THandler handler)
            {
                if (!collection._removed.Contains(handler))
                {
                    action.NullSafeInvoke(handler);
                }
            }
        }

        private class DirectModifier : IModifier
        {
            public void Add(EventHandlerCollection<THandler> collection, THandler handler)
            {
                collection._handlers.Add(handler);
            }

            public void Remove(EventHandlerCollection<THandler> collection, THandler handler)
            {
                collection._handlers.Remove(handler);
            }
        }

        private class DeferredModifier : IModifier
        {
            public void Add(EventHandlerCollection<THandler> collection, THandler handler)
            {
                // Any change, not only a removal, switches to the filtering dispatcher, and it
                // stays active until the outermost dispatch ends.
                collection._dispatcher = EmptyDispatcherInstance;
                // A Remove followed by an Add in the same pass cancels out. If the handler is
                // still ahead in the loop, it is called again.
                collection._removed.Remove(handler);
                collection._added.Add(handler);
            }

            public void Remove(EventHandlerCollection<THandler> collection, THandler handler)
            {
                collection._dispatcher = EmptyDispatcherInstance;
                collection._removed.Add(handler);
                collection._added.Remove(handler);
            }
        }
    }
}
