/*
 * List-backed queue whose operations all lock on the list itself. Items go in one at a time, and a
 * bulk drain returns and removes every item at once, in insertion order.
 */
namespace Assets.Model.Base.Common.Threads
{
    using System.Collections.Generic;
    using System.Linq;

    public class SyncQueue<T>
    {
        private readonly List<T> _innerList;

        public SyncQueue()
        {
            _innerList = new List<T>();
        }

        public SyncQueue(IEnumerable<T> fromList)
        {
            // Copies the items into a new list; a null fromList makes ToList throw
            // ArgumentNullException.
            _innerList = fromList.ToList();
        }

        public bool Any()
        {
            lock (_innerList)
            {
                return _innerList.Any();
            }
        }

        /// <summary>
        /// return count
        /// </summary>
        public int Enqueue(T item)
        {
            lock (_innerList)
            {
                _innerList.Add(item);
                // The count is taken inside the lock and includes the new item, so enqueuing into
                // an empty queue returns 1.
                return _innerList.Count;
            }
        }

        public T[] DequeueAll()
        {
            lock (_innerList)
            {
                // Snapshot and clear happen under one lock, so no item is lost or returned twice;
                // an empty queue gives an empty array.
                var result = _innerList.ToArray();
                _innerList.Clear();
                return result;
            }
        }
    }
}
