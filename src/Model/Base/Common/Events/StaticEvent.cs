/*
 * Routes events by their argument type. Each closed TArg gets its own pair of EventNoExcept
 * instances. Subscribers that ask for the main thread join the one fed through Enqueue, the others
 * join the one fed through Dispatch, and every DispatchEnqueue call feeds both. The public methods
 * only forward to the nested per-type holder. A subscriber for TArg is therefore reached only by
 * DispatchEnqueue called with that same static type argument, not with a base or derived type.
 */
using System;
using Assets.Model.Base.Common.Logging;

namespace Assets.Model.Base.Common.Events
{
    public static class StaticEvent
    {
        private static class Events<TArg>
        {
            /// <summary>
            /// Each name joins the argument type name with the delivery kind; an int argument
            /// yields "Int32 (main)" and "Int32 (sync)".
            /// </summary>
            static readonly EventNoExcept<TArg> MainThreadEvent = new EventNoExcept<TArg>(typeof(TArg).Name + " (main)");
            static readonly EventNoExcept<TArg> SyncEvent = new EventNoExcept<TArg>(typeof(TArg).Name + " (sync)");

            public static void Subscribe(string tag, Action<TArg> action, bool enqueueToMainThread)
            {
                if (enqueueToMainThread)
                {
                    MainThreadEvent.Subscribe(action, tag);
                }
                else
                {
                    SyncEvent.Subscribe(action, tag);
                }
            }

            /// <summary>
            /// The handler is removed from both events because the caller does not say which one it
            /// joined.
            /// </summary>
            public static void Unsubscribe(Action<TArg> action)
            {
                MainThreadEvent.Unsubscribe(action);
                SyncEvent.Unsubscribe(action);
            }

            public static void DispatchEnqueue(TArg arg)
            {
                MainThreadEvent.Enqueue(arg);
                SyncEvent.Dispatch(arg);
            }
        }

        public static void SubscribeAsyncOnMainThread<TArg>(string tag, Action<TArg> action)
        {
            Events<TArg>.Subscribe(tag, action, true);
        }

        public static void SubscribeSync<TArg>(string tag, Action<TArg> action)
        {
            Events<TArg>.Subscribe(tag, action, false);
        }

        public static void Unsubscribe<TArg>(Action<TArg> action)
        {
            Events<TArg>.Unsubscribe(action);
        }

        /// <summary>
        /// Расшободка через статическое событие
        /// </summary>
        public static void DispatchEnqueue<TArg>(TArg arg)
        {
            Events<TArg>.DispatchEnqueue(arg);
        }
    }
}
