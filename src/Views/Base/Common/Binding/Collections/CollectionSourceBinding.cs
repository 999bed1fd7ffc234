using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Assets.Model.Base.Common.Logging;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Base.Common.Binding.Core;
using Assets.Views.Common.Binding.Core;
using Assets.Views.Common.Binding.Utils;
using Assets.Views.Common.Utils;
using UnityEngine;

// ReSharper disable CoVariantArrayConversion

namespace Assets.Views.Base.Common.Binding.Collections
{
    /// <summary>
    /// Shows a view-model collection as instances of Template under this object; each item's
    /// GameObject name is its collection index as a string, and every index-shifting step below
    /// relies on it.
    /// </summary>
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    [AddComponentMenu("Braredex/Binding/CollectionSourceBinding")]
    [Serializable]
    public class CollectionSourceBinding : NguiBinding
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public enum ItemsAnchorType
        {
            None,
            Horizontal,
            Vertical
        }

        /// <summary>
        /// List item prefab, that is used to display collection items.
        /// </summary>
        public GameObject Template;

        /// <summary>
        /// Defines behaviour of dynamically spawned <see cref="Template"/> prefab. 
        /// </summary>
        public ItemsAnchorType AnchorType;

        /// <summary>
        /// Describes custom behaviour on Collection updates. 
        /// </summary>
        public UIRect.AnchorUpdate AnchorUpdate = UIRect.AnchorUpdate.OnUpdate;

        public event Action<GameObject> OnInitItem;
        public event Action OnCollectionChange;

        /// <summary>
        /// Initializes CollectionSourceBinding.
        /// </summary>
        protected override void OnAwake()
        {
            if (Template == null)
            {
                Log.WarnFormat("CollectionSourceBinding: Name=[{0}] - Template == null", gameObject.name);
            }
        }

        protected Collection Collection;

        /// <summary>
        /// Items removed from the list are deactivated and kept in _inactiveGameObjects for reuse,
        /// not destroyed.
        /// </summary>
        private readonly List<GameObject> _currentGameObjects = new List<GameObject>();
        private readonly List<GameObject> _inactiveGameObjects = new List<GameObject>();

        /// <summary>
        /// Bind <see cref="Collection"/>.
        /// Subscribes on events and creates all list elements.
        /// </summary>
        protected override void Bind()
        {
            Collection = FindCollection(Path) as Collection;
            if (Collection == null)
                return;

            Collection.OnItemInsert += OnItemInsert;
            Collection.OnItemRemove += OnItemRemove;
            Collection.OnItemsClear += OnItemsClear;
            Collection.OnItemsRangeInsert += OnItemsRangeInsert;
            Collection.OnSelectionChange += OnCollectionSelectionChange;

            // Existing items are built as if inserted one by one in order.
            for (var i = 0; i < Collection.Count; i++)
            {
                OnItemInsert(i, Collection.GetBaseItem(i));
            }
        }

        /// <summary>
        /// Unbind <see cref="Collection"/>.
        /// Unsubscribes from events and destroys all list elements.
        /// </summary>
        protected override void Unbind()
        {
            if (Collection == null)
                return;

            Collection.OnItemInsert -= OnItemInsert;
            Collection.OnItemRemove -= OnItemRemove;
            Collection.OnItemsClear -= OnItemsClear;
            Collection.OnItemsRangeInsert -= OnItemsRangeInsert;
            Collection.OnSelectionChange -= OnCollectionSelectionChange;

            // Cleared before OnItemsClear so handlers see no bound collection.
            Collection = null;

            OnItemsClear();
        }

        /// <summary>
        /// Processes <see cref="Collection.OnItemInsert"/> event.
        /// Adds new element and shifts all next indexes.
        /// </summary>
        protected virtual void OnItemInsert(int position, Context item)
        {
            // Names at or after the insert position shift up by one to free that index for the new
            // item.
            for (int i = 0; i < _currentGameObjects.Count; i++)
            {
                var go = _currentGameObjects[i];

                int goIndex;
                if (int.TryParse(go.name, out goIndex) && (goIndex >= position))
                {
                    go.name = string.Format("{0}", goIndex + 1);
                }
            }
            InstantiateAndInsert(item, position);

            if (OnCollectionChange != null)
                OnCollectionChange();
        }

        /// <summary>
        /// Processes <see cref="Collection.OnItemRemove"/> event.
        /// Removes existing element and shifts all next indexes.
        /// </summary>
        protected virtual void OnItemRemove(int position)
        {
            for (int i = 0; i < _currentGameObjects.Count; i++)
            {
                var go = _currentGameObjects[i];
                int goIndex;

                // Only the first item named with the position is pooled; the list order then no
                // longer matches the indexes.
                if (int.TryParse(go.name, out goIndex) && (goIndex == position))
                {
                    go.SetActive(false);
                    _currentGameObjects.RemoveAt(i);
                    _inactiveGameObjects.Add(go);
                    break;
                }
            }

            for (int i = 0; i < _currentGameObjects.Count; ++i)
            {
                var go = _currentGameObjects[i];
                if (!go)
                    continue;

                int goIndex;

                // Items after the removed one shift down so the names stay contiguous, e.g.
                // removing 2 renames 3 and 4 to 2 and 3.
                if (int.TryParse(go.name, out goIndex) && (goIndex > position))
                {
                    go.name = string.Format("{0}", goIndex - 1);
                }
            }

            if (OnCollectionChange != null)
                OnCollectionChange();
        }

        protected virtual void OnItemsRangeInsert(int position, IEnumerable<IContext> insertedItems)
        {
            var items = insertedItems.ToList();
            for (int i = 0; i < _currentGameObjects.Count; i++)
            {
                var go = _currentGameObjects[i];

                int goIndex;
                // Existing items shift up by the number of inserted items;
                // insertedItems then take consecutive positions from position.
                if (int.TryParse(go.name, out goIndex) && (goIndex >= position))
                {
                    go.name = string.Format("{0}", goIndex + items.Count);
                }
            }
            foreach (var item in items)
            {
                InstantiateAndInsert(item, position++);
            }
            if (OnCollectionChange != null)
                OnCollectionChange();
        }

        protected virtual void OnItemsClear()
        {
            // Destroyed objects are skipped, so they never enter the pool.
            for (int i = 0; i < _currentGameObjects.Count; ++i)
            {
                if (!_currentGameObjects[i])
                    continue;

                _currentGameObjects[i].SetActive(false);
                _inactiveGameObjects.Add(_currentGameObjects[i]);
            }

            _currentGameObjects.Clear();
        }

        protected virtual void OnCollectionSelectionChange()
        {
            for (var i = 0; i < _currentGameObjects.Count; i++)
            {
                var go = _currentGameObjects[i];

                int goIndex;
                // The item whose name equals SelectedIndex is marked selected and all others
                // unselected.
                if (int.TryParse(go.name, out goIndex))
                {
                    var view = go.GetComponent<NguiItemDataContext>();
                    if (view != null)
                    {
                        view.SetSelected(goIndex == Collection.SelectedIndex);
                    }
                }
            }
        }

        protected virtual GameObject InstantiateAndInsert(IContext itemContext, int index)
        {
            if (Template == null)
                throw new NullReferenceException(string.Format("Name=[{0}] - Template == null", gameObject.name));

            // Reuses the oldest pooled object before creating a new one; the reused one is set up
            // while still inactive, then activated.
            if (_inactiveGameObjects.Count > 0)
            {
                var item = _inactiveGameObjects[0];
                _currentGameObjects.Add(item);
                _inactiveGameObjects.RemoveAt(0);

                InitItem(item, itemContext, index);

                item.SetActive(true);
                return item;
            }


            var go = gameObject.AddChildWithInit(Template,
                instance =>
                {
                    if (instance == null)
                        throw new InvalidOperationException(string.Format("Name=[{0}] - Can't instantiate",
                            gameObject.name));

                    InitItem(instance, itemContext, index);
                }, false);

            // The list is in creation order, not index order, so GetItemByIndex looks items up
            // by name rather than by list position.
            _currentGameObjects.Add(go);

            return go;
        }

        private void InitItem(GameObject item, IContext itemContext, int index)
        {
            item.name = index.ToString(CultureInfo.InvariantCulture);
            item.transform.parent = gameObject.transform;
            item.transform.localScale = Vector3.one;
            // Vector3.back places the item one unit nearer the camera than its parent.
            item.transform.localPosition = Vector3.back;

            SetChildAnchors(item);

            var go = item.GetComponent<UIWidget>();
            if (go != null)
            {
                var thisBindingView = gameObject.GetComponent<UIWidget>();
                if (thisBindingView != null)
                {
                    // Depth follows the index so later items draw above earlier ones, e.g. parent
                    // depth 5 gives item 0 depth 6.
                    go.depth = thisBindingView.depth + index + 1;
                }
            }

            var context = item.GetComponent<NguiItemDataContext>();
            if (!context)
                context = item.AddComponent<NguiItemDataContext>();
            context.SetContext(itemContext);
            context.SetIndex(index);

            foreach (var dragObject in item.GetComponentsInChildren<UIDragObject>())
            {
                if (dragObject.target == null)
                    dragObject.target = gameObject.transform;
            }

            // Visibility comes from the nearest parent binding; with none the item is visible.
            IVisibilityBinding parentVisibilityBinding = gameObject.GetComponentInParentsAs<IVisibilityBinding>();

            var childrenVisibilityBindings = item.GetComponentsInChildrenAs<IVisibilityBinding>();
            foreach (var visibilityBinding in childrenVisibilityBindings)
            {
                // Child bindings are told to look up their parent again, since a reused item may
                // have been re-parented.
                visibilityBinding.InvalidateParent();
            }

            var visible = parentVisibilityBinding == null || parentVisibilityBinding.Visible;
            item.SetVisible(visible);

            if (OnInitItem != null)
                OnInitItem(item);
        }

        private void SetChildAnchors(GameObject item)
        {
            if (item == null)
                return;

            var widget = item.GetComponent<UIWidget>();
            if (widget == null)
                return;

            widget.updateAnchors = AnchorUpdate;

            switch (AnchorType)
            {
                // Horizontal items stretch to the parent's left and right edges, vertical items to
                // its top and bottom.
                case ItemsAnchorType.Horizontal:
                    widget.topAnchor.target = null;
                    widget.bottomAnchor.target = null;
                    widget.leftAnchor.target = transform;
                    widget.rightAnchor.target = transform;
                    break;
                case ItemsAnchorType.Vertical:
                    widget.topAnchor.target = transform;
                    widget.bottomAnchor.target = transform;
                    widget.leftAnchor.target = null;
                    widget.rightAnchor.target = null;
                    break;
                case ItemsAnchorType.None:
                    widget.topAnchor.target = null;
                    widget.bottomAnchor.target = null;
                    widget.leftAnchor.target = null;
                    widget.rightAnchor.target = null;
                    break;
            }

            // Applies the new anchor targets to the widget.
            widget.ResetAnchors();
        }

        /// <summary>
        /// Selects in the collection the item that the given object shows, found by its name.
        /// </summary>
        public void OnSelectionChange(GameObject item)
        {
            int index;
            if (Collection != null && item != null && int.TryParse(item.name, out index))
            {
                Collection.SelectedIndex = index;
            }
        }

        public GameObject GetItemByIndex(int index)
        {
            var name = index.ToString(CultureInfo.InvariantCulture);
            return _currentGameObjects.FirstOrDefault(go => go && go.name == name);
        }

        public int GetIndexByItem(GameObject item)
        {
            int index;
            return _currentGameObjects.Contains(item) && int.TryParse(item.name, out index) ? index : -1;
        }
    }
}
