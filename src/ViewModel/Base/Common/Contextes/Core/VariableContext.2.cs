using Torsaro.Mvc.Ext.Common;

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
}
