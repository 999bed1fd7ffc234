/*
 * Typed events with zero, one or two arguments, built on EventHandlerCollection. Subscribers are
 * kept by delegate equality, and exceptions they throw are logged instead of passed on. Enqueue
 * defers a dispatch onto AppModel.MainThread.EventQueue. That queue collects actions under a lock
 * from any caller and runs them as one batch when its Dispatch is called. EventSubscriber records
 * each subscription it makes, so a single Unsubscribe or Dispose detaches them all.
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Gameplay;
using UnityEngine;

namespace Assets.Model.Base.Common.Events
{
    public abstract class EventNoExceptBase
    {
        /// <summary>
        /// Label given at construction; nothing in this file reads it.
        /// </summary>
        public readonly string Tag;

        protected EventNoExceptBase(string tag)
        {
            Tag = tag;
        }
    }

    public sealed class EventNoExcept : EventNoExceptBase
    {
        /// <summary>
        /// No comparer is passed, so the HashSet default comparer uses Handler's IEquatable
        /// implementation. Two wrappers of equal delegates then count as one entry.
        /// </summary>
        private readonly EventHandlerCollection<Handler> _handlers = new EventHandlerCollection<Handler>();

        public EventNoExcept(string tag = null) : base(tag)
        {
        }

        public bool HasSubscribers()
        {
            return _handlers.Any();
        }

        public void Subscribe(Action action)
        {
            // Delegates compare equal when they share method and target. Subscribing the same
            // delegate twice keeps one entry, and one Unsubscribe removes it.
            _handlers.Add(new Handler {Action = action});
        }

        public void Unsubscribe(Action action)
        {
            // A fresh wrapper is enough to find the stored entry, because equality looks only at
            // Action.
            _handlers.Remove(new Handler {Action = action});
        }

        public void Enqueue()
        {
            // When the main thread has no queue, the event is dropped silently.
            if (AppModel.MainThread.EventQueue != null)
            {
                AppModel.MainThread.EventQueue.Enqueue(this);
            }
        }

        public void Dispatch()
        {
            _handlers.Dispatch(handler =>
            {
                // An exception from this subscriber is logged by EventHandlerCollection, and the
                // remaining subscribers still run.
                handler.Action();
            });
        }

        private struct Handler : IEquatable<Handler>
        {
            public Action Action;

            public bool Equals(Handler other)
            {
                return other.Action == Action;
            }

            public override int GetHashCode()
            {
                return Action == null ? 0 : Action.GetHashCode();
            }
        }
    }

    public sealed class EventNoExcept<TArg0> : EventNoExceptBase
    {
        /// <summary>
        /// The explicit comparer looks only at Action, so Tag plays no part in matching.
        /// </summary>
        private readonly EventHandlerCollection<Handler> _handlers = new EventHandlerCollection<Handler>(new HandlerComparer());

        public EventNoExcept(string tag = null) : base(tag)
        {
        }

        public bool HasSubscribers()
        {
            return _handlers.Any();
        }

        public void Subscribe(Action<TArg0> action, string tag = null)
        {
            // HashSet.Add does not replace an existing entry, so subscribing an already-present
            // action with a new tag keeps the first tag.
            _handlers.Add(new Handler {Action = action, Tag = tag});
        }

        public void Unsubscribe(Action<TArg0> action)
        {
            _handlers.Remove(new Handler {Action = action});
        }

        public void Enqueue(TArg0 arg0)
        {
            if (AppModel.MainThread.EventQueue != null)
            {
                AppModel.MainThread.EventQueue.Enqueue(this, arg0);
            }
        }

        public void Dispatch(TArg0 arg0)
        {
            // The argument is captured once and passed to every subscriber in this pass.
            _handlers.Dispatch(handler =>
            {
                handler.Action(arg0);
            });
        }

        private class HandlerComparer : IEqualityComparer<Handler>
        {
            public bool Equals(Handler x, Handler y)
            {
                return x.Action == y.Action;
            }

            public int GetHashCode(Handler obj)
            {
                return obj.Action == null ? 0 : obj.Action.GetHashCode();
            }
        }

        public struct Handler : IEquatable<Handler>
        {
            public Action<TArg0> Action;
            public string Tag;

            public bool Equals(Handler other)
            {
                return other.Action == Action;
            }

            public override int GetHashCode()
            {
                return Action == null ? 0 : Action.GetHashCode();
            }
        }
    }

    public sealed class EventNoExcept<TArg0, TArg1> : EventNoExceptBase
    {
        private readonly EventHandlerCollection<Handler> _handlers = new EventHandlerCollection<Handler>();

        public EventNoExcept(string tag = null) : base(tag)
        {
        }

        public bool HasSubscribers()
        {
            return _handlers.Any();
        }

        public void Subscribe(Action<TArg0, TArg1> action, string tag = null)
        {
            _handlers.Add(new Handler {Action = action});
        }

        public void Unsubscribe(Action<TArg0, TArg1> action)
        {
            _handlers.Remove(new Handler {Action = action});
        }

        public void Enqueue(TArg0 arg0, TArg1 arg1)
        {
            if (AppModel.MainThread.EventQueue != null)
            {
                AppModel.MainThread.EventQueue.Enqueue(this, arg0, arg1);
            }
        }

        public void Dispatch(TArg0 arg0, TArg1 arg1)
        {
            _handlers.Dispatch(handler =>
            {
                handler.Action(arg0, arg1);
            });
        }

        private struct Handler : IEquatable<Handler>
        {
            public Action<TArg0, TArg1> Action;

            public bool Equals(Handler other)
            {
                return other.Action == Action;
            }

            public override int GetHashCode()
            {
                return Action == null ? 0 : Action.GetHashCode();
            }
        }
    }

    /// <summary>
    /// Queue of deferred actions that can be filled from any thread and is run in batches by
    /// Dispatch.
    /// </summary>
    public class EventQueue
    {
        private readonly object _lock = new object();
        private List<Action> _actions = new List<Action>();
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public void Dispatch()
        {
            try
            {
                List<Action> actions;
                lock (_lock)
                {
                    if (_actions == null || _actions.Count == 0)
                    {
                        return;
                    }
                    // Swaps in a fresh list under the lock and runs the old one outside it.
                    // Actions enqueued during the run, including by the actions themselves, go to
                    // the next batch, and enqueuing threads wait only for the swap.
                    actions = _actions;
                    _actions = new List<Action>();
                }
                if (actions.Count > 0)
                {
                    for (int i = 0; i < actions.Count; i++)
                    {
                        Action a = actions[i];
                        // An exception escaping an action ends this batch. Its remaining actions
                        // are lost, since the list was already detached, and only one error is
                        // logged.
                        a();
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error("Dispatch", e);
            }
        }

        public void Enqueue(EventNoExcept e)
        {
            if (e == null)
            {
                throw new ArgumentNullException(nameof(e));
            }
            lock (_lock)
            {
                // Stores the event's Dispatch itself, so subscribers are read when the batch runs,
                // not when it is enqueued.
                _actions.Add(e.Dispatch);
            }
        }

        public void Enqueue<TArg0>(EventNoExcept<TArg0> e, TArg0 arg0)
        {
            if (e == null)
            {
                throw new ArgumentNullException(nameof(e));
            }
            lock (_lock)
            {
                // The argument is captured now and delivered when the batch runs.
                _actions.Add(() =>
                {
                    e.Dispatch(arg0);
                });
            }
        }

        public void Enqueue<TArg0, TArg1>(EventNoExcept<TArg0, TArg1> e, TArg0 arg0, TArg1 arg1)
        {
            if (e == null)
            {
                throw new ArgumentNullException(nameof(e));
            }
            lock (_lock)
            {
                _actions.Add(() =>
                {
                    e.Dispatch(arg0, arg1);
                });
            }
        }

        /// <summary>
        /// The tag is used only in the error log line.
        /// </summary>
        public void Enqueue(string tag, Action a)
        {
            if (a == null)
            {
                throw new ArgumentNullException(nameof(a));
            }
            lock (_lock)
            {
                _actions.Add(() =>
                {
                    // Each tagged action catches and logs its own exceptions, so a failing action
                    // does not stop the rest of the batch.
                    try
                    {
                        a();
                    }
                    catch (Exception e)
                    {
                        LogActionError(tag, e);
                    }
                });
            }
        }

        public void Enqueue<TArg0>(string tag, Action<TArg0> a, TArg0 arg0)
        {
            if (a == null)
            {
                throw new ArgumentNullException(nameof(a));
            }
            lock (_lock)
            {
                _actions.Add(() =>
                {
                    try
                    {
                        a(arg0);
                    }
                    catch (Exception e)
                    {
                        LogActionError(tag, e);
                    }
                });
            }
        }

        public void Enqueue<TArg0, TArg1>(string tag, Action<TArg0, TArg1> a, TArg0 arg0, TArg1 arg1)
        {
            if (a == null)
            {
                throw new ArgumentNullException(nameof(a));
            }
            lock (_lock)
            {
                _actions.Add(() =>
                {
                    try
                    {
                        a(arg0, arg1);
                    }
                    catch (Exception e)
                    {
                        LogActionError(tag, e);
                    }
                });
            }
        }

        public void Enqueue<TArg0, TArg1, TArg2>(string tag, Action<TArg0, TArg1, TArg2> a, TArg0 arg0, TArg1 arg1, TArg2 arg2)
        {
            if (a == null)
            {
                throw new ArgumentNullException(nameof(a));
            }
            lock (_lock)
            {
                _actions.Add(() =>
                {
                    try
                    {
                        a(arg0, arg1, arg2);
                    }
                    catch (Exception e)
                    {
                        LogActionError(tag, e);
                    }
                });
            }
        }

        public void Enqueue<TArg0, TArg1, TArg2, TArg3>(string tag, Action<TArg0, TArg1, TArg2, TArg3> a, TArg0 arg0, TArg1 arg1, TArg2 arg2, TArg3 arg3)
        {
            if (a == null)
            {
                throw new ArgumentNullException(nameof(a));
            }
            lock (_lock)
            {
                _actions.Add(() =>
                {
                    try
                    {
                        a(arg0, arg1, arg2, arg3);
                    }
                    catch (Exception e)
                    {
                        LogActionError(tag, e);
                    }
                });
            }
        }

        private static void LogActionError(string tag, Exception e)
        {
            Log.Error($"{tag}: action thrown exception - {e.Message}", e);
        }

        /// <summary>
        /// Drops actions not yet taken by Dispatch; a batch that is already running continues.
        /// </summary>
        public void Reset()
        {
            lock (_lock)
            {
                _actions.Clear();
            }
        }
    }

    /// <summary>
    /// Two ways of tracking subscriptions. Subscribe chains an unsubscribe closure into the
    /// multicast _unsubscriber. SubscribeNoAlloc records the action and its event as a struct in
    /// lists that are created on first use.
    /// </summary>
    public sealed class EventSubscriber : IDisposable
    {
        private List<SubscriberWithUser> _subscribersWithUser;
        private List<Subscriber> _subscribers;

        private List<SubscriberWithUser> SubscribersWithUser => _subscribersWithUser ?? (_subscribersWithUser = new List<SubscriberWithUser>());
        private List<Subscriber> Subscribers => _subscribers ?? (_subscribers = new List<Subscriber>());

        public void Dispose()
        {
            Unsubscribe();
        }

        public void Unsubscribe()
        {
            var unsubscriber = _unsubscriber;
            // Reset before invoking, so a second Unsubscribe or Dispose does not repeat the same
            // unsubscriptions, and later subscriptions start a new chain.
            _unsubscriber = Empty;
            // Runs the closures in subscription order. If one throws, the later closures and both
            // list loops below are skipped.
            unsubscriber();

            if (_subscribersWithUser != null)
            {
                for (var i = 0; i < _subscribersWithUser.Count; i++)
                {
                    var item = _subscribersWithUser[i];
                    item.UserEvent.Unsubscribe(item.Action);
                }
                // Cleared so the subscriber can be reused after unsubscribing.
                _subscribersWithUser.Clear();
            }

            if (_subscribers != null)
            {
                for (var i = 0; i < _subscribers.Count; i++)
                {
                    var item = _subscribers[i];
                    item.UserEvent.Unsubscribe(item.Action);
                }
                _subscribers.Clear();
            }
        }

        private static readonly Action Empty = () => { };
        private Action _unsubscriber = Empty;

        public void Subscribe(EventNoExcept e, Action action)
        {
            e.Subscribe(action);
            _unsubscriber += () => e.Unsubscribe(action);
        }

        public void SubscribeNoAlloc(EventNoExcept e, Action action)
        {
            e.Subscribe(action);
            Subscribers.Add(new Subscriber {Action = action, UserEvent = e});
        }

        public void Subscribe<TArg0>(EventNoExcept<TArg0> e, Action<TArg0> action)
        {
            e.Subscribe(action);
            _unsubscriber += () => e.Unsubscribe(action);
        }

        public void Subscribe<TArg0,TArg1>(EventNoExcept<TArg0, TArg1> e, Action<TArg0, TArg1> action)
        {
            e.Subscribe(action);
            _unsubscriber += () => e.Unsubscribe(action);
        }

        /// <summary>
        /// The tag is used only to subscribe, and the matching unsubscribe passes the action alone.
        /// </summary>
        public void Subscribe<TArg>(string tag, Action<TArg> action)
        {
            StaticEvent.SubscribeAsyncOnMainThread(tag, action);
            _unsubscriber += () => StaticEvent.Unsubscribe(action);
        }

        public void SubscribeSync<TArg>(string tag, Action<TArg> action)
        {
            StaticEvent.SubscribeSync(tag, action);
            _unsubscriber += () => StaticEvent.Unsubscribe(action);
        }

        public void Subscribe(UserEvent e, Action<UserReadContext> action)
        {
            // e.Subscribe returns the event that actually holds the action. That returned event is
            // captured for unsubscribing, not e itself.
            var ee = e.Subscribe(action);
            _unsubscriber += () => ee.Unsubscribe(action);
        }

        public void SubscribeNoAlloc(UserEvent e, Action<UserReadContext> action)
        {
            var ee = e.Subscribe(action);
            SubscribersWithUser.Add(new SubscriberWithUser { Action = action, UserEvent = ee });
        }

        public void Subscribe<TArg>(UserEvent<TArg> e, Action<UserReadContext, TArg> action)
        {
            var ee = e.Subscribe(action);
            _unsubscriber += () => ee.Unsubscribe(action);
        }

        /// <summary>
        /// Pairs an action with the event it must later be removed from.
        /// </summary>
        private struct Subscriber
        {
            public Action Action;
            public EventNoExcept UserEvent;
        }

        private struct SubscriberWithUser
        {
            public Action<UserReadContext> Action;
            public EventNoExcept<UserReadContext> UserEvent;
        }
    }
}
