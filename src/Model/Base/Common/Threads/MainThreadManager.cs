namespace Assets.Model.Base.Common.Threads
{
    using System;
    using System.Diagnostics;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Threading;

    using Assets.Model.Base.Common.Events;
    using Logging;

    public class MainThreadManager
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        private Thread _mainThread;

        public readonly EventQueue EventQueue = new EventQueue();
        public readonly UserEventQueue UserEventQueue = new UserEventQueue();

        #region checks

        /// <summary>
        /// Using in DispatchOrEnqueue
        /// </summary>
        public bool IsCurrent
        {
            get
            {
                if (_mainThread == null)
                {
                    throw new InvalidOperationException("MainThread is not set");
                }

                return _mainThread == Thread.CurrentThread;
            }
        }

        /// <summary>
        /// Use in PushMessage, they can be called before MainThread init... weird
        /// </summary>
        public bool IsCurrentUnsafe
        {
            get
            {
                // if _mainThread == null - we assume Push was called from main thread
                return _mainThread == null || _mainThread == Thread.CurrentThread;
            }
        }

        /// <summary>
        /// Use in subscriptions, they can be called before MainThread init... weird
        /// </summary>
        public bool IsCurrentSafe
        {
            get
            {
                // if _mainThread == null - we assume Subscribe method can be called from main thread only
                return _mainThread != null && _mainThread == Thread.CurrentThread;
            }
        }

        public void CheckCurrent()
        {
            if (!IsCurrent)
            {
                throw new InvalidOperationException("method must be called on Main Thread\r\n" + GetCallerName());
            }
        }

        #endregion




        #region dispatch

        /// <summary>
        /// Что-то выполняется только в главном потоке,
        /// использовать там где возможно (TryInvoke остальных потоков).
        /// </summary>
        public void DispatchOrEnqueue(string tag, Action action)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            var eventQueue = EventQueue;

            if (eventQueue == null)
            {
                throw new InvalidOperationException("MainThreadEventQueue is not initialized");
            }

            if (IsCurrent)
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Log.Error(string.Format("{0}: action thrown exception - {1}", tag, e.Message), e);
                }
            }
            else
            {
                eventQueue.Enqueue(tag, action);
            }
        }




        #endregion

        /// <summary>
        /// Инициаизация (запоминание) основного потока
        /// </summary>
        public void InitOnMainThread()
        {
            if (_mainThread != null)
            {
                throw new InvalidOperationException("MainThreadId is already set");
            }

            _mainThread = Thread.CurrentThread;
        }

        /// <summary>
        /// Метод должен вызываться ТОЛЬКО из основного потока
        /// </summary>
        public bool TryDispatchEventQueuesOnMainThread()
        {
            CheckCurrent();

            var dispatchersOk = true;

            var q1 = EventQueue;
            if (q1 != null)
            {
                q1.Dispatch();
            }

            var q2 = UserEventQueue;
            if (q2 != null)
            {
                dispatchersOk &= q2.TryDispatch();
            }

            return dispatchersOk;
        }



#if !UNITY_IPHONE
        [MethodImpl(MethodImplOptions.NoInlining)]
#endif
        public static string GetCallerName()
        {
            try
            {
                var st = new StackTrace(1, true);
                var sf = st.GetFrame(1);
                var mb = sf.GetMethod();
                return string.Format("{0}.{1}(), line {2}", mb.DeclaringType.Name, mb.Name, sf.GetFileLineNumber());
            }
            catch
            {
                return "<stack trace failed>";
            }
        }
    }
}
