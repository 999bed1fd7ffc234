/*
 * Collects user events raised from any thread and later runs them as one batch with a single read
 * context of the current user. Enqueue wraps each event, with its argument if it has one, in an
 * item whose equality lets the HashSet merge duplicates. TryDispatch swaps the set out under the
 * lock, calls every item with the user and then disposes the context. Every access to the set goes
 * through _lock.
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base.Common.Logging;
using UnityEngine;

namespace Assets.Model.Base.Common.Events
{
    public class UserEventQueue
    {
        public UserEventQueue() { }

        /// <summary>
        /// Returns false only when the app is active but no user can be read, and pending items
        /// then stay queued. Every other path returns true, including an exception.
        /// </summary>
        public bool TryDispatch()
        {
            try
            {
                if (!AppModel.IsActive)
                {
                    // While the app is inactive, pending events are discarded rather than kept for
                    // later.
                    lock (_lock)
                    {
                        if (_items != null
                            && _items.Count > 0)
                        {
                            _items.Clear();
                        }
                    }
                    return true; // all done
                }

                var user = AppModel.TryReadUser();
                try
                {
                    if (user == null)
                    {
                        return false;
                    }

                    HashSet<IItem> hashset; // events to dispatch (reduce lock time)
                    lock (_lock)
                    {
                        if (_items == null
                            || _items.Count == 0)
                        {
                            return true;
                        }
                        // Copying and clearing inside the lock lets handlers run outside it. A
                        // handler that enqueues again adds to the next batch instead of blocking
                        // or changing the set being iterated.
                        hashset = new HashSet<IItem>(_items); // shallow copy
                        _items.Clear();
                    }

                    if (hashset.Count > 0)
                    {
                        // HashSet order is unspecified, so items need not run in the order they
                        // were enqueued.
                        foreach (var item in hashset)
                        {
                            item.Dispatch(user);
                        }
                    }
                }
                finally
                {
                    // The read context from TryReadUser is disposed on every path, including early
                    // returns and handler exceptions.
                    if (user != null)
                    {
                        user.Dispose();
                    }
                }
            }
            catch (Exception x)
            {
                // An exception from one handler stops the rest of this batch, and those items were
                // already removed from the queue.
                Log.Error("TryDispatch", x);
            }
            return true;
        }

        public void Reset()
        {
            lock (_lock)
            {
                _items.Clear();
            }
        }

        static readonly ILog Log = LogManager.GetLogger(typeof(UserEventQueue));
        readonly object _lock = new object();
        readonly HashSet<IItem> _items = new HashSet<IItem>();

        /// <summary>
        /// Item for a parameterless event. Two items are equal when they wrap the same event
        /// instance, so enqueueing one event twice yields one dispatch.
        /// </summary>
        sealed class UserEventItem : IItem
        {
            public UserEventItem(EventNoExcept<Gameplay.UserReadContext> e)
            {
                _event = e;
            }

            readonly EventNoExcept<Gameplay.UserReadContext> _event;

            public override bool Equals(object other)
            {
                if (ReferenceEquals(this, other))
                {
                    return true;
                }
                var x = other as UserEventItem;
                if (x == null)
                {
                    return false;
                }
                return ReferenceEquals(_event, x._event);
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    return (_event != null ? _event.GetHashCode() : 0);
                }
            }

            public void Dispatch(Gameplay.UserReadContext user)
            {
                _event.Dispatch(user);
            }

            public override string ToString()
            {
                return (_event.Tag ?? "?") + "(user)";
            }
        }

        sealed class UserEventItem<TArg1> : IItem
        {
            public UserEventItem(EventNoExcept<Gameplay.UserReadContext, TArg1> e, TArg1 arg1)
            {
                _event = e;
                _arg1 = arg1;
            }

            readonly EventNoExcept<Gameplay.UserReadContext, TArg1> _event;
            readonly TArg1 _arg1;

            /// <summary>
            /// Items are equal only when they share the event instance and have an equal argument.
            /// Enqueueing (e, 5) twice dispatches once, while (e, 5) and (e, 6) dispatch twice.
            /// </summary>
            public override bool Equals(object other)
            {
                if (ReferenceEquals(this, other))
                {
                    return true;
                }
                var x = other as UserEventItem<TArg1>;
                if (x == null)
                {
                    return false;
                }
                return ReferenceEquals(_event, x._event) && _arg1.Equals(x._arg1);
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    // Combines the argument hash, multiplied by 397, with the event's hash;
                    // unchecked lets the product wrap even in a checked build.
                    return (_arg1.GetHashCode() * 397) ^ (_event != null ? _event.GetHashCode() : 0);
                }
            }

            public void Dispatch(Gameplay.UserReadContext user)
            {
                _event.Dispatch(user, _arg1);
            }

            public override string ToString()
            {
                return (_event.Tag ?? "?") + "(user, " + _arg1.GetType().Name + ")";
            }
        }

        interface IItem
        {
            void Dispatch(Gameplay.UserReadContext user);
        }

        /// <summary>
        /// A null event throws before the lock is taken, so no null item can reach TryDispatch.
        /// </summary>
        public void Enqueue(EventNoExcept<Gameplay.UserReadContext> e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            lock (_lock)
            {
                _items.Add(new UserEventItem(e));
            }
        }

        public void Enqueue<TArg1>(EventNoExcept<Gameplay.UserReadContext, TArg1> e, TArg1 arg1)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            lock (_lock)
            {
                _items.Add(new UserEventItem<TArg1>(e, arg1));
            }
        }
    }
}
