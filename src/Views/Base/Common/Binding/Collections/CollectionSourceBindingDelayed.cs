using System.Collections;
using System.Collections.Generic;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.Views.Base.Common.Binding.Collections
{
    /// <summary>
    /// Adds inserted items one per frame instead of all at once.
    /// </summary>
    public class CollectionSourceBindingDelayed : CollectionSourceBinding
    {
        private bool _running;

        private readonly Queue<Context> _items = new Queue<Context>();

        private void OnDisable()
        {
            // Unity stops coroutines on disable, so the drain loop no longer runs.
            _running = false;
        }

        protected override void OnEnabled()
        {
            if (_items.Count > 0)
                StartCoroutine(AddItemsCoroutine());
        }

        private IEnumerator AddItemsCoroutine()
        {
            // Only one coroutine drains the queue; later calls just add to it.
            if (_running)
                yield break;
            _running = true;

            while (_items.Count > 0)
            {
                yield return null;
                // Items come out in the order they were inserted. Inserts always append, so the
                // pending items are the collection's tail and this one goes just before them.
                var item = _items.Dequeue();
                base.OnItemInsert(Collection.Count - _items.Count - 1, item);
            }
            
            _running = false;
        }

        protected override void OnItemsRangeInsert(int position, IEnumerable<IContext> insertedItems)
        {
            foreach (var item in insertedItems)
            {
                _items.Enqueue((Context) item);
            }
            StartCoroutine(AddItemsCoroutine());
        }

        protected override void OnItemInsert(int position, Context item)
        {
            _items.Enqueue(item);
            StartCoroutine(AddItemsCoroutine());
        }

        protected override void OnItemsClear()
        {
            // Items not shown yet belong to the cleared list; a rebind queues them again.
            _items.Clear();
            base.OnItemsClear();
        }
    }
}
