using Assets.Views.Base.Common.Binding.Collections;
using UnityEngine;

namespace Assets.Views.Base.Common.Binding.Core
{
    /// <summary>
    /// DataContext for ItemsSource's item (or primarily is meant for that).
    /// Allows to access underlying variable value and also implements values for ItemsSource's
    /// Selected, Index.
    /// Has OnSelectedChange event handler.
    /// Has property setters for Selected and Index to use in ItemsSource - you should not set them
    /// by yourself!
    /// </summary>
    public class NguiItemDataContext : NguiVariableDataContext
    {
        /// <summary>
        /// When set, bindings refresh whenever the item's context updates.
        /// </summary>
        public bool ForceBindingsUpdate;

        public CollectionSourceBinding ItemsSource { get; set; }

        protected override bool UpdateBindingsOnContextUpdate
        {
            get { return ForceBindingsUpdate; }
        }

        public event System.Action OnSelectedChange;

        private bool _selected;
        
        public bool Selected
        {
            get { return _selected; }
            private set
            {
                // Only a real change raises the event; setting the same value is silent.
                bool trigger = value != _selected && OnSelectedChange != null;
                _selected = value;
                if (trigger) OnSelectedChange();
            }
        }

        public int Index { get; private set; }

        protected virtual void OnClick()
        {
            if (ItemsSource != null) ItemsSource.OnSelectionChange(gameObject);
        }

        /// <summary>
        /// Called by the items source; see the class summary.
        /// </summary>
        public void SetSelected(bool selected)
        {
            Selected = selected;
        }
        public void SetIndex(int index)
        {
            Index = index;
        }
    }
}
