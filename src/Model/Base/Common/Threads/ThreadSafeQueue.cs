/*
 * Wraps Queue<T> so that every operation runs under one private lock object, making each single
 * call atomic across threads. DequeueAll drains the queue while holding that lock.
 */
namespace Assets.Model.Base.Common.Threads
{
    using System;
    using System.Collections.Generic;

    public class ThreadSafeQueue<T>
    {
        private readonly Queue<T> _queue = new Queue<T>();
        private readonly object _syncObject = new object();

        public void Enqueue(T item)
        {
            lock (_syncObject)
            {
                _queue.Enqueue(item);
            }
        }

        public T Dequeue()
        {
            lock (_syncObject)
            {
                // On an empty queue Queue<T>.Dequeue and Peek throw InvalidOperationException;
                // checking Count first is not enough if another thread can empty the queue between
                // the two calls.
                return _queue.Dequeue();
            }
        }

        public T Peek()
        {
            lock (_syncObject)
            {
                return _queue.Peek();
            }
        }

        public int Count
        {
            get
            {
                lock (_syncObject)
                {
                    return _queue.Count;
                }
            }
        }

        public void DequeueAll(Action<T> forEachAction)
        {
            var useForEach = forEachAction != null;

            lock (_syncObject)
            {
                // forEachAction runs while the lock is held, so other threads block on every
                // member until the drain ends. Because the lock is reentrant, items the action
                // enqueues on this same thread are drained in the same loop.
                while (_queue.Count > 0)
                {
                    var item = _queue.Dequeue();
                    if (!useForEach)
                    {
                        return;
                    }
                    forEachAction(item);
                }
            }
        }
    }
}
