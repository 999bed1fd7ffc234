// Stand-in for the help desk client's Breadcrumb (KayakoRestApi.Utilities): the last few items
// left, sent along with a new ticket.
using System.Collections.Generic;

namespace KayakoRestApi.Utilities
{
    public class Breadcrumb<T>
    {
        private readonly int _capacity;
        private readonly Queue<T> _items = new Queue<T>();

        public Breadcrumb(int capacity)
        {
            _capacity = capacity;
        }

        /// <summary>
        /// Drops the oldest item once the capacity is reached.
        /// </summary>
        public void LeaveBreadcrumb(T item)
        {
            lock (_items)
            {
                if (_items.Count >= _capacity)
                {
                    _items.Dequeue();
                }
                _items.Enqueue(item);
            }
        }

        /// <summary>
        /// One item a line, oldest first.
        /// </summary>
        public override string ToString()
        {
            lock (_items)
            {
                return string.Join("\n", _items);
            }
        }
    }
}
