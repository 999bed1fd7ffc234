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

        private readonly Stack<Context> _items = new Stack<Context>();

        private IEnumerator AddItemsCoroutine()
        {
            // Only one coroutine drains the stack; later calls just add to it.
            if (_running)
                yield break;
            _running = true;

            while (_items.Count > 0)
            {
                yield return null;
                // The stack hands back the last pushed item first, so a range comes out in reverse
                // order.
                var item = _items.Pop();
                // Each item goes at Collection.Count - 1, whatever the position given.
                base.OnItemInsert(Collection.Count - 1, item);
            }
            
            _running = false;
        }

        protected override void OnItemsRangeInsert(int position, IEnumerable<IContext> insertedItems)
        {
            foreach (var item in insertedItems)
            {
                _items.Push((Context) item);
            }
            StartCoroutine(AddItemsCoroutine());
        }

        protected override void OnItemInsert(int position, Context item)
        {
            _items.Push(item);
            StartCoroutine(AddItemsCoroutine());
        }
    }
}
