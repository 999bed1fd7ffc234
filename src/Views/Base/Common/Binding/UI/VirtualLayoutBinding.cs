/*
 * Drives a VirtualLayoutController from a Collection found at Path. The controller pulls items
 * through a data provider set in OnAwake, and the binding pushes item count and scroll index
 * whenever the collection changes. The index comes from an optional int property, or else from
 * DefaultScollPosition. When the controller reports the last item reached, the item count is
 * written to an optional LastIndex property. If this object is disabled because its panel-level
 * ancestor was hidden, the next layout update is deferred by a frame.
 */
using System.Collections;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Base.Common.Binding.Core;
using Assets.Views.Base.Common.Layouts.Virtual;
using Assets.Views.Common.Binding.Core;
using UnityEngine;

namespace Assets.Views.Base.Common.Binding.UI
{
    [AddComponentMenu("Braredex/Binding/Virtual Layout Binding")]
    public class VirtualLayoutBinding : NguiBinding
    {
        public enum ScrollPositions
        {
            Top,
            Center,
            Bottom
        }

        /// <summary>
        /// Optional. When bound, this property receives the collection count once the controller
        /// reports the final index as reached.
        /// </summary>
        public BindingPath LastIndex;
        /// <summary>
        /// Optional int property. When bound, it supplies the scroll index for every layout update,
        /// and changes to it re-run the layout.
        /// </summary>
        public BindingPath ScrollPositionIndexPath;
        /// <summary>
        /// Consulted only when no ScrollPositionIndexPath property is bound.
        /// </summary>
        public ScrollPositions DefaultScollPosition;

        private VirtualLayoutController _controller;
        private Property<int> _selectedIndexProperty;
        private Property<int> _lastIndexProperty;
        private Property<bool> _rememberPositionProperty;
        private Collection _collection;

        private GameObject _rootControl;

        #region Init

        protected override void RegisterPaths()
        {
            base.RegisterPaths();
            RegisterNotEmptyPath(LastIndex);
            RegisterNotEmptyPath(ScrollPositionIndexPath);
        }

        protected override void OnAwake()
        {
            _controller = gameObject.GetComponent<VirtualLayoutController>();
            // The lambda reads _collection at call time, so it follows rebinding and yields null
            // while nothing is bound.
            _controller.DataProvider = i => _collection == null ? null : _collection.GetBaseItem(i);
        }

        #endregion

        #region Binding

        /// <summary>
        /// Removes each handler Bind added. _controller itself is kept because it comes from
        /// OnAwake, not from binding.
        /// </summary>
        protected override void Unbind()
        {
            if (_collection != null)
            {
                _collection.OnItemsChanged -= OnChange;
                _collection = null;
            }

            if (_selectedIndexProperty != null)
            {
                _selectedIndexProperty.OnChange -= OnSelectedIndexChanged;
                _selectedIndexProperty = null;
            }

            if (_rememberPositionProperty != null)
            {
                _rememberPositionProperty.OnChange -= OnRememberPositionPropertyChanged;
                _rememberPositionProperty = null;
            }

            if (_controller != null)
            {
                _controller.OnLastIndexReached -= SetReachedIndex;
            }

            _lastIndexProperty = null;
        }

        protected override void Bind()
        {
            // If Path does not resolve to a Collection, Bind stops here and none of the optional
            // properties are hooked up.
            _collection = FindCollection(Path) as Collection;

            if (_collection == null)
            {
                return;
            }

            _collection.OnItemsChanged += OnChange;
            // Runs a layout at once so the controller reflects the current contents without
            // waiting for the first change event.
            OnChange();
            
            if (! ScrollPositionIndexPath.Empty)
            {
                _selectedIndexProperty = FindProperty<int>(ScrollPositionIndexPath);
            }

            if (_selectedIndexProperty != null)
            {
                _selectedIndexProperty.OnChange += OnSelectedIndexChanged;
            }

            if (_rememberPositionProperty != null)
            {
                _rememberPositionProperty.OnChange += OnRememberPositionPropertyChanged;
            }

            if (! LastIndex.Empty)
            {
                _lastIndexProperty = FindProperty<int>(LastIndex);
            }

            if (_lastIndexProperty != null)
            {
                // The reached-index callback is attached only when there is a property to write
                // into.
                _controller.OnLastIndexReached += SetReachedIndex;
            }

        }

        #endregion

        #region Layout updating

        /// <summary>
        /// Set by OnDisable when the panel-level ancestor is inactive. It is consumed and cleared
        /// by the next OnChange.
        /// </summary>
        private bool _processNextLayoutUpdateWithDelay;

        protected override void OnChange()
        {
            if (_collection == null || _controller == null)
            {
                return;
            }

            // Unity cannot start coroutines on an inactive object, so no layout runs while this
            // object is hidden. The flag below is still cleared in that case.
            if (gameObject.activeSelf && gameObject.activeInHierarchy)
            {
                if (_processNextLayoutUpdateWithDelay == false)
                {
                    UpdateLayout();
                }
                else
                {
                    StartCoroutine(UpdateLayoutWithDelay());
                }
            }

            _processNextLayoutUpdateWithDelay = false;

            base.OnChange();
        }

        /// <summary>
        /// Yields null once, so UpdateLayout runs on the next frame.
        /// </summary>
        private IEnumerator UpdateLayoutWithDelay()
        {
            yield return null;
            UpdateLayout();
        }

        private void UpdateLayout()
        {
            var index = _selectedIndexProperty != null ? _selectedIndexProperty.Value : GetDefaultIndex();
            _controller.UpdateLayout(_collection.Count, index);
        }

        /// <summary>
        /// Example with 7 items: Top gives 0, Center gives 3 and Bottom gives 6. An empty
        /// collection under Bottom gives -1.
        /// </summary>
        private int GetDefaultIndex()
        {
            if (_collection != null)
            {
                switch (DefaultScollPosition)
                {
                    case ScrollPositions.Top:
                        return 0;
                    case ScrollPositions.Center:
                        return _collection.Count / 2;
                    case ScrollPositions.Bottom:
                        return _collection.Count - 1;
                }
            }

            return 0;
        }

        /// <summary>
        /// Only a report of the final index counts. With 10 items, a report of index 9 writes 10,
        /// and any other index is ignored.
        /// </summary>
        private void SetReachedIndex(int index)
        {
            if (index != _collection.Count - 1)
                return;

            if (_lastIndexProperty != null)
                 _lastIndexProperty.Set(_collection.Count);

        }

        private void OnSelectedIndexChanged()
        {
            _controller.UpdateLayout(_collection.Count, _selectedIndexProperty);
        }

        /// <summary>
        /// Lays out at an index chosen by the caller, bypassing the selected-index property. It
        /// needs a bound collection.
        /// </summary>
        public void UpdatePositionExternaly(int index)
        {
            _controller.UpdateLayout(_collection.Count, index);
        }

        private void OnRememberPositionPropertyChanged()
        {
            _controller.RememberScrollPosition = _rememberPositionProperty.Value;
        }
        #endregion

        /// <summary>
        /// Walks up the hierarchy to the ancestor whose grandparent is named "UI Root" and caches
        /// it. If the top of the hierarchy is reached first, nothing is cached or flagged, and the
        /// search repeats on the next disable.
        /// </summary>
        private void OnDisable()
        {
            if (_rootControl == null)
            {
                var parentTransform = transform;
                while (true)
                {
                    if (parentTransform.parent.parent == null) return;
                    if (parentTransform.parent.parent.name.Equals("UI Root"))
                    {
                        break;
                    }
                    parentTransform = parentTransform.parent;
                }
                _rootControl = parentTransform.gameObject;
            }
            // An inactive ancestor means the whole panel was hidden. The next layout update is
            // therefore run one frame late through UpdateLayoutWithDelay.
            if (_rootControl.activeInHierarchy == false)
            {
                _processNextLayoutUpdateWithDelay = true;
            }
        }
    }
}
