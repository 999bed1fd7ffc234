/*
 * Base for sets of contexts keyed by a long id, with a Changed event that derived classes raise
 * through Raise with the added and removed contexts.
 */
using System.Collections.Generic;

namespace Assets.ViewModel.Base.Common.Contextes.Core
{
    public abstract class ObservableSetBase<TContext> where TContext : class, IContext
    {
        public delegate void ChangedDelegate(IEnumerable<TContext> added, IEnumerable<TContext> removed);

        protected readonly Dictionary<long, TContext> _contexts = new Dictionary<long, TContext>();
        /// <summary>
        /// A live view of the dictionary's values, so Contexts reflects later additions and
        /// removals without copying them.
        /// </summary>
        protected readonly Dictionary<long, TContext>.ValueCollection _contextsValues;

        protected ObservableSetBase()
        {
            _contextsValues = new Dictionary<long, TContext>.ValueCollection(_contexts);
        }

        public event ChangedDelegate Changed;

        public IEnumerable<TContext> Contexts { get { return _contextsValues; } }
        public int Count { get { return _contexts.Count; } }

        protected void Raise(IEnumerable<TContext> added, IEnumerable<TContext> removed) {
            if (Changed != null) {
                Changed(added, removed);
            }
        }

        public void EnableChildren() {
            foreach (var cx in Contexts) {
                cx.Enable();
            }
        }

        public void DisableChildren() {
            foreach (var cx in Contexts) {
                cx.Disable();
            }
        }

        /// <summary>
        /// Disables every context before emptying the dictionary, and does not raise Changed.
        /// </summary>
        public virtual void Clear() {
            DisableChildren();
            _contexts.Clear();
        }
    }
}
