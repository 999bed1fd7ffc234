using System.Collections.Generic;

namespace Assets.ViewModel.Base.Common.Contextes.Core {
    /// <summary>
    /// For collection items placeholder.
    /// </summary>
    public delegate void VariableContextChangeDelegate();

    /// <summary>
    /// ItemsCount is a bindable property, while Count is a plain value of the same size.
    /// </summary>
    public interface IContextCollection {
        /// <summary>
        /// A collection can be changed (items added or removed), so its internal items (instances) must notify the parent collection somehow.
        /// For now the implementation of the mechanism is very simple: we subscribe for the mapped (VM) collection's containing items, because VM collection are subjects for changing.
        /// When the shareable item adds or removes, the VM collection fires its change event and so the shareble collection.
        /// Probably that's not the only one place, when the collection can be changed (see the AbstractContext.Refresh comment).
        /// </summary>
        event Collection.ItemsChanged OnItemsChanged;
        /// <summary>
        /// The property form of Count, for binding in views.
        /// </summary>
        ReadProperty<int> ItemsCount { get; }
        int Count { get; }
        /// <summary>
        /// The index must be within Count.
        /// </summary>
        VariableContext GetItemPlaceholder(int collectionItemIndex);
    }

    /// <summary>
    /// A slot holding one context that may be swapped. Bindings that resolved a path through the
    /// slot register here, and OnChange tells listeners that the held context was replaced.
    /// </summary>
    public abstract class VariableContext : Context {
        private List<IBinding> _dependencies;

        public event VariableContextChangeDelegate OnChange;

        public abstract IContext BaseValue { get; }

        public void AddBindingDependency(IBinding binding) {
            if (binding == null)
                return;

            if (_dependencies == null)
                _dependencies = new List<IBinding>();

            if (!_dependencies.Contains(binding))
                _dependencies.Add(binding);
        }

        /// <summary>
        /// Bindings are one-shot, as on Property: they are handed out and forgotten, and must
        /// register again when they resolve the path anew.
        /// </summary>
        protected IBinding[] GetDependenciesAndCleanup() {
            if (_dependencies == null)
                return new IBinding[0];

            var bindings = _dependencies.ToArray();
            _dependencies.Clear();
            return bindings;
        }

        protected void InvokeOnChange() {
            if (OnChange != null)
                OnChange();
        }
    }
}
