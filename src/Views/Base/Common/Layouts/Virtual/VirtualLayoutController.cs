/*
 * Virtualizes a scrolling list by keeping only a window of pooled item widgets alive inside a
 * ScrollView, while a vertical or horizontal LayoutBase decides which data indices are shown. The
 * controller is that layout's control provider: the layout calls AddControl and RemoveControl, and
 * widgets are taken from or returned to a pool, each bound to an ItemDataContext filled from
 * DataProvider. Scroll steps from the ScrollView are clamped and fed to the layout, and the offset
 * it returns shifts the container while items recycle. The container's size follows the layout's
 * measured extent, and an optional anchor records the middle realized item so scroll position can
 * be restored. Only UpdateLayout sets the item count, so nothing is laid out until it is called
 * with a positive count.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Assets.Views.Base.Common.Binding.Collections;
using Assets.Views.Base.Common.Layouts.Virtual.LayoutEngines;
using Assets.Views.Common.UI;
using Assets.Views.Common.Utils;
using Assets.ViewModel.Base.Common.Contextes.Core;
using UnityEngine;

namespace Assets.Views.Base.Common.Layouts.Virtual
{
    [AddComponentMenu("Braredex/UI/Layouts/Virtual Layout Controller")]
    public class VirtualLayoutController : MonoBehaviour, IControlProvider<UIWidget>
    {
        /// <summary>
        /// Picks the layout engine in InitLayout and the axis that container sizing, size-change
        /// shifts, appended-item offsets and anchoring act on.
        /// </summary>
        public enum ControlsLayoutType
        {
            Vertical,
            Horizontal
        }

        /// <summary>
        /// Read in Awake to set the ScrollView content pivot. In ResetLayout, Top starts layout at
        /// index 0 and any other pivot starts at the last index. Bottom is the only pivot that
        /// ProcessPivotPosition acts on.
        /// </summary>
        public enum ControlsLayoutPivot
        {
            Top,
            Bottom,
            Left,
            Right,
        }

        public enum ControlsHorizontalAnchors
        {
            FitToParent,
        }

        /// <summary>
        /// Per-widget record linking a created widget to its ItemDataContext. While enabled, it
        /// relays the widget's size changes to the layout and moves the controller's container to
        /// compensate.
        /// </summary>
        public class LaoyutItemCache
        {
            private readonly LayoutBase<UIWidget> _layout;
            private readonly UIWidget _widget;

            public ItemDataContext Context;
            public VirtualLayoutController Controller;

            /// <summary>
            /// Last seen size, kept so OnSizeChanged can pass the layout a delta instead of an
            /// absolute size.
            /// </summary>
            private Vector2 _prevSize;
            private bool _enabled;

            public LaoyutItemCache(UIWidget target, LayoutBase<UIWidget> layout)
            {
                _layout = layout;
                _widget = target;
                _prevSize = target.localSize;
                Enable();
            }

            public bool IsEnabled()
            {
                return _enabled;
            }

            public Vector3 GetItemSize { get { return _widget.localSize; } }

            /// <summary>
            /// The _enabled guard means re-enabling a widget taken from the pool never subscribes
            /// to OnSizeChanged twice.
            /// </summary>
            public void Enable()
            {
                if(_enabled)
                {
                    return;
                }
                _enabled = true;
                _widget.OnSizeChanged += OnSizeChanged;
            }

            public void Disable()
            {
                // The null test uses Unity's object equality, so a destroyed widget is skipped and
                // its cache stays marked enabled.
                if(!_enabled || _widget == null)
                {
                    return;
                }
                _widget.OnSizeChanged -= OnSizeChanged;
                _enabled = false;
            }

            private void OnSizeChanged()
            {
                var newSize = _widget.localSize;
                // The layout receives the size delta, e.g. a height change from 40 to 55 passes
                // (0,15), and returns how far content shifted as a result.
                var shift = _layout.OnItemSizeChanged(_widget, newSize - _prevSize);
                _prevSize = newSize;

                if(Controller == null)
                {
                    return;
                }
                Controller.UpdateContainerSize();

                switch(Controller.LayoutType)
                {
                    case ControlsLayoutType.Vertical:
                        // A Bottom pivot in a vertical list, or a Right pivot in a horizontal one,
                        // zeroes the shift so the container stays put. Any other pivot moves the
                        // container by the negated shift along the layout axis.
                        shift.y *= Controller.LayoutPivot == ControlsLayoutPivot.Bottom ? 0 : 1;
                        Controller.transform.localPosition += new Vector3(0f, -shift.y, 0f);
                        break;
                    case ControlsLayoutType.Horizontal:
                        shift.x *= Controller.LayoutPivot == ControlsLayoutPivot.Right ? 0 : 1;
                        Controller.transform.localPosition += new Vector3(-shift.x, 0f, 0f);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Inactive widgets waiting for reuse; GetFreeGameObject takes from the end of the list.
        /// </summary>
        private readonly List<UIWidget> _controlsPool = new List<UIWidget>();
        /// <summary>
        /// Every widget created from Template, pooled or live, mapped to its cache.
        /// LayoutItemByDataIndex searches only the enabled (live) entries.
        /// </summary>
        private readonly Dictionary<UIWidget, LaoyutItemCache> _widgetSubscribers = new Dictionary<UIWidget, LaoyutItemCache>();

        /// <summary>
        /// Read through GetAmountOfExtraItems, which clamps negative values to 0.
        /// </summary>
        public int AmountOfExtraItems = 2;
        public bool RememberScrollPosition;

        /// <summary>
        /// Optional; when left empty, Awake uses the ScrollView on the parent object.
        /// </summary>
        public ScrollView ScrollView;
        private ScrollView _scrollView;

        public ControlsLayoutType LayoutType;
        public ControlsLayoutPivot LayoutPivot;

        public GameObject Template;

        public UIRect.AnchorUpdate AnchorUpdate = UIRect.AnchorUpdate.OnUpdate;
        public bool UseAnchors = true;
        public Vector2 Gap;
        public Vector2 StartOffset;
        public Vector2 EndOffset;
        public bool CanHaveDifferentSizeElements;

        private UIWidget _container;

        /// <summary>
        /// Set by ResetLayout and UpdateLayout and cleared by any nonzero scroll step. As a result,
        /// ProcessPivotPosition only re-pivots after a relayout, not during scrolling.
        /// </summary>
        private bool _acceptContainerSizeChanges;
        /// <summary>
        /// Item count that the layout sees through GetCollectionItemsCount. AddControl rejects any
        /// index outside 0 to _count-1.
        /// </summary>
        private int _count;
        private LayoutBase<UIWidget> _layout;

        [HideInInspector]
        public event Action<int> OnLastIndexReached;
        public event Action OnFirstIndexChanged;
        public event Action<Vector3> OnMoved;

        public Func<int, IContext> DataProvider { get; set; }

        /// <summary>
        /// A data index plus that item's world position. Scroll is restored by moving content until
        /// the same item is back at the same world spot.
        /// </summary>
        private class PositionAnchor
        {
            public Vector3 WorldPos;
            public int ElementIdx = -1;
        }
        
        private Vector3 ScrollPosition
        {
            get { return transform.localPosition; }
            set { transform.localPosition = value; }
        }
        
        private PositionAnchor _lastPositionAnchor;

        /// <summary>
        /// Created lazily on first access from LayoutType, so LayoutType must be set before then.
        /// An unknown type yields null, and creation is retried on each access.
        /// </summary>
        public LayoutBase<UIWidget> Layout
        {
            get { return _layout ?? (_layout = InitLayout()); }
        }

        /// <summary>
        /// Sum of the container shifts applied by scroll recycling and appended elements.
        /// ResetLayout and UpdateLayout reset it to zero.
        /// </summary>
        public Vector2 ContainerTotalOffset { get; private set; }
        public float ContainerHeight { get { return _container == null ? 0 : _container.height; } }
        public float ContainerWidth { get { return _container == null ? 0 : _container.width; } }

        /// <summary>
        /// Requires a UIWidget on this object and a ScrollView, either assigned or on the parent,
        /// and throws if either is missing. The container pivot is forced to BottomLeft before the
        /// layout starts driving its size.
        /// </summary>
        protected virtual void Awake()
        {
            _container = GetComponent<UIWidget>();
            if(_container == null)
            {
                throw new InvalidOperationException("Cannot find UIWidget");
            }
            _container.pivot = UIWidget.Pivot.BottomLeft;

            _scrollView = ScrollView ?? transform.parent.GetComponent<ScrollView>();

            if(_scrollView == null)
            {
                throw new InvalidOperationException("Cannot find ScrollView Component");
            }

            switch(LayoutPivot)
            {
                case ControlsLayoutPivot.Top:
                    _scrollView.contentPivot = UIWidget.Pivot.TopLeft;
                    break;
                case ControlsLayoutPivot.Left:
                    _scrollView.contentPivot = UIWidget.Pivot.Left;
                    break;
                case ControlsLayoutPivot.Right:
                    _scrollView.contentPivot = UIWidget.Pivot.Right;
                    break;
                case ControlsLayoutPivot.Bottom:
                    _scrollView.contentPivot = UIWidget.Pivot.BottomLeft;
                    break;
                default:
                    // Returning here skips both event subscriptions below, so a controller with
                    // such a pivot never reacts to scroll steps or container size changes.
                    return;
            }

            _container.OnSizeChanged += ProcessPivotPosition;
            _scrollView.OnRelativeMove += ScrollViewOnOnRelativeMove;
        }

        /// <summary>
        /// PurgePool(false) disables every cache and clears both collections but does not destroy
        /// any widget objects.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if(_scrollView != null)
            {
                _scrollView.OnRelativeMove -= ScrollViewOnOnRelativeMove;
            }
            if(_container != null)
            {
                _container.OnSizeChanged -= ProcessPivotPosition;
            }
            PurgePool(false);
        }

        /// <summary>
        /// Snapshots the middle realized item, using the current count, so that OnEnable can scroll
        /// back to it.
        /// </summary>
        protected void OnDisable()
        {
            if(_scrollView == null)
            {
                return;
            }
            if(RememberScrollPosition)
            {
                RememberPosition(_count);
            }
        }

        /// <summary>
        /// Restores the anchor saved by OnDisable, which does nothing when no anchor exists or that
        /// item has no live widget. The ScrollView then clamps its content back inside its bounds.
        /// </summary>
        protected void OnEnable()
        {
            if(RememberScrollPosition)
            {
                SetContainerMemorizedPosition();
                _scrollView.RestrictWithinBounds(true, true, true);
            }
        }

        /// <summary>
        /// Lays out from scratch with the current count and discards any remembered position. With
        /// no items, the layout is cleared instead. Afterwards, the container is resized and the
        /// ScrollView refits its content and returns to its start position.
        /// </summary>
        public void ResetLayout()
        {
            if(_scrollView == null)
            {
                return;
            }

            ContainerTotalOffset = Vector2.zero;

            ClearPosition();

            _acceptContainerSizeChanges = true;

            if(_count > 0)
            {
                Layout.StartLayout(LayoutPivot == ControlsLayoutPivot.Top ? 0 : _count - 1);
            }
            else
            {
                Layout.Clear();
            }
            UpdateContainerSize();
            _scrollView.CheckContentFit();
            _scrollView.ResetPosition();
        }

        /// <summary>
        /// Replaces the item count and lays out again. The desired layout size is the panel view
        /// size minus clip softness and gap, e.g. a 400x600 view with softness (4,4) and gap (0,10)
        /// gives 396 by 586.
        /// </summary>
        public void UpdateLayout(int newCount, int scrollToIndex)
        {
            if (_scrollView == null)
            {
                return;
            }
            ContainerTotalOffset = Vector2.zero;

            if (newCount > 0)
            {
                // The anchor is captured before _count changes. Its index is capped at newCount-1,
                // so it stays valid for the shorter list.
                RememberPosition(newCount);

                bool shouldResetScroll = true;
                _acceptContainerSizeChanges = true;

                _scrollView.panel.SelfUpdate();
                Vector2 size = _scrollView.panel.GetViewSize();
                Vector2 clipSoftness = _scrollView.panel.clipSoftness;
                Layout.DesiredWidth = size.x - clipSoftness.x - this.Gap.x;
                Layout.DesiredHeight = size.y - clipSoftness.y - this.Gap.y;

                // When position memory is on and an anchor was captured, the anchor's index
                // replaces scrollToIndex, and the scroll is restored from the anchor instead of
                // being reset.
                if(_lastPositionAnchor != null && RememberScrollPosition)
                {
                    shouldResetScroll = false;
                    scrollToIndex = _lastPositionAnchor.ElementIdx;
                }

                _count = newCount;
                Layout.StartLayout(scrollToIndex);

                UpdateContainerSize();

                if(shouldResetScroll)
                {
                    _scrollView.ResetPosition();
                }
                else
                {
                    SetContainerMemorizedPosition();
                }
                _scrollView.panel.Invalidate(true);
            }
            else
            {
                // An empty count clears the layout and shrinks the container but leaves any saved
                // anchor in place.
                _count = 0;
                this.Layout.Clear();
                this.UpdateContainerSize();
            }
        }

        /// <summary>
        /// Applies only to a Bottom pivot right after a relayout. Content no taller than the panel
        /// is pinned to TopLeft and the view is reset, while taller content keeps BottomLeft. A
        /// container height of 0 is ignored.
        /// </summary>
        protected virtual void ProcessPivotPosition()
        {
            if(this.LayoutPivot != ControlsLayoutPivot.Bottom || !this._acceptContainerSizeChanges)
                return;

            if(this._scrollView.panel == null)
                return;

            if(_container.height != 0)
            {
                if((double)this._container.height <= (double)this._scrollView.panel.height)
                {
                    this._scrollView.contentPivot = UIWidget.Pivot.TopLeft;
                    this._scrollView.ResetPosition();
                }
                else
                {
                    this._scrollView.contentPivot = UIWidget.Pivot.BottomLeft;
                }
            }
        }

        public int GetFirstIndex()
        {
            return _layout == null ? 0 : _layout.IndexStart;
        }

        /// <summary>
        /// Linear search over live widgets for the one bound to dataIndex. When that item isn't
        /// realized, the default pair is returned, so the result is null.
        /// </summary>
        public UIWidget LayoutItemByDataIndex(int dataIndex)
        {
            var res = _widgetSubscribers.FirstOrDefault(k => k.Value.IsEnabled() && k.Value.Context.Index == dataIndex);
            return res.Key;
        }

        #region IControlProvider implementation

        /// <summary>
        /// Called by the layout to realize a data index; out-of-range indices return null. The
        /// widget is named after its index and bound to the DataProvider's context.
        /// </summary>
        public UIWidget AddControl(int index)
        {
            if(index < 0 || index >= _count)
            {
                return null;
            }

            var control = GetFreeGameObject();
            control.transform.localScale = Vector3.one;
            control.gameObject.name = index.ToString(CultureInfo.InvariantCulture);
            SetItemContext(control, index);
            return control;
        }

        /// <summary>
        /// Skips binding when there is no DataProvider or it returns null. The dictionary indexer
        /// requires the widget to have a cache entry, which only widgets created by
        /// GetFreeGameObject have.
        /// </summary>
        private void SetItemContext(UIWidget instance, int index)
        {
            if(instance == null || DataProvider == null)
            {
                return;
            }

            var contextValue = DataProvider(index);
            if(contextValue == null)
            {
                return;
            }

            var listener = _widgetSubscribers[instance];
            listener.Context.SetContext(contextValue, true);
            listener.Context.SetIndex(index);
        }

        public void RemoveControl(UIWidget control)
        {
            FreeGameObject(control);
        }

        public bool HaveDfferentSizeElements
        {
            get { return CanHaveDifferentSizeElements; }
        }

        public bool IsControlVisible(UIWidget control)
        {
            return _scrollView.panel.IsVisible(control);
        }

        public Vector2 GetControlSize(UIWidget item)
        {
            return item.localSize;
        }

        public Vector2 GetGap()
        {
            return Gap;
        }

        public Vector2 GetStartOffset()
        {
            return StartOffset;
        }

        public Vector2 GetEndOffset()
        {
            return EndOffset;
        }

        /// <summary>
        /// Converts the widget's pivot-based local position to its bottom-left corner. For example,
        /// a 100x40 widget with pivot offset (0.5,0.5) at (50,20) reports (0,0). SetControlPosition
        /// applies the reverse conversion.
        /// </summary>
        public Vector3 GetControlPosition(UIWidget item)
        {
            var pivotOffset = item.pivotOffset;
            var position = item.transform.localPosition;
            return new Vector3(position.x - item.localSize.x * pivotOffset.x, position.y - item.localSize.y * pivotOffset.y, position.z);
        }

        public void SetControlPosition(UIWidget item, Vector3 pos)
        {
            var pivotOffset = item.pivotOffset;
            var newPos = new Vector3(pos.x + item.localSize.x * pivotOffset.x, pos.y + item.localSize.y * pivotOffset.y, pos.z);
            item.transform.localPosition = newPos;
        }

        public void SetControlPositionOffset(UIWidget control, Vector3 offset)
        {
            var pos = control.transform.localPosition + offset;
            control.transform.localPosition = new Vector3(pos.x, pos.y, pos.z);
        }

        public Vector2 GetControlPivotOffset(UIWidget item)
        {
            return item.pivotOffset;
        }

        /// <summary>
        /// Writes the clamped value back to the public field, so a negative inspector value becomes
        /// 0 permanently.
        /// </summary>
        public int GetAmountOfExtraItems()
        {
            if(AmountOfExtraItems < 0)
                AmountOfExtraItems = 0;
            return AmountOfExtraItems;
        }

        public int GetCollectionItemsCount()
        {
            return _count;
        }

        #endregion

        /// <summary>
        /// Handles each ScrollView move step. Steps are ignored while this component or its object
        /// is inactive, and zero offsets are ignored too.
        /// </summary>
        private void ScrollViewOnOnRelativeMove(Vector3 offset)
        {
            if(!enabled || gameObject == null || !gameObject.activeSelf || !gameObject.activeInHierarchy)
            {
                return;
            }

            if(offset == Vector3.zero)
            {
                return;
            }

            // Any real scroll step stops ProcessPivotPosition from re-pivoting until the next
            // relayout.
            _acceptContainerSizeChanges = false;
            if(OnMoved != null)
            {
                OnMoved(offset);
            }

            // During a constrained drag or the momentum after it, reaching the edge in the drag's
            // direction raises OnLastIndexReached with the layout's current end index and skips
            // the layout update for this step.
            if((_scrollView.IsConstraintDrag || _scrollView.OnMomentumAfterConstraintDrag) && GetIsLastIndex(offset))
            {
                if(OnLastIndexReached != null)
                {
                    OnLastIndexReached(_layout.IndexEnd);
                }
                return;
            }

            // Fires on every step that gets this far, whether or not the first index actually
            // changed.
            if(OnFirstIndexChanged != null)
            {
                OnFirstIndexChanged();
            }

            // Each axis is clamped to plus or minus 20 per step, e.g. -35 becomes -20, which
            // limits how far the layout moves in one call.
            if(Mathf.Abs(offset.x) > 20f)
            {
                offset.x = offset.x > 0 ? 20f : -20f;
            }

            if(Mathf.Abs(offset.y) > 20f)
            {
                offset.y = offset.y > 0 ? 20f : -20f;
            }

            // The minimum content size is refreshed from the visible area on every step, before
            // OnContentMoved runs.
            this.Layout.SetMinimalContentSize(this._scrollView.GetScrollVisibleAreaSize());

            // The layout returns how far content shifted as items recycled. That amount is added
            // to both the running total and the container position, and the container is then
            // resized to the new layout extent.
            Vector2 layoutOffset = this.Layout.OnContentMoved(offset);
            ContainerTotalOffset = ContainerTotalOffset + layoutOffset;
            ScrollPosition = ScrollPosition + new Vector3(layoutOffset.x, layoutOffset.y, 0);

            UpdateContainerSize();
        }

        /// <summary>
        /// StartCoroutine runs on this object, so it must be active when this is called.
        /// </summary>
        public void LaunchElementAdditionToEnd(UIWidget widget, int elementId)
        {
            StartCoroutine(ElementAdditionToEndProcess(widget, elementId));
        }

        /// <summary>
        /// Keeps the widget transparent for two frames, then shows it and inserts it at the
        /// layout's end. The container then moves back by the widget's extent plus the gap along
        /// the layout axis. For example, a 60-high vertical item with gap.y 10 moves the container
        /// down 70 and subtracts 70 from ContainerTotalOffset.
        /// </summary>
        private System.Collections.IEnumerator ElementAdditionToEndProcess(UIWidget widget, int elementId)
        {
            widget.alpha = 0;
            yield return null;
            yield return null;
            widget.alpha = 1;

            Layout.InsertElementToEnd(widget, elementId, true);

            Vector2 offset = new Vector2();
            switch (LayoutType)
            {
                case ControlsLayoutType.Vertical:
                    offset.y = GetControlSize(widget).y + Gap.y;
                    break;
                case ControlsLayoutType.Horizontal:
                    offset.x = GetControlSize(widget).x + Gap.x;
                    break;
                default:
                    break;
            }
            ContainerTotalOffset = ContainerTotalOffset - offset;
            ScrollPosition = ScrollPosition - new Vector3(offset.x, offset.y);

            UpdateContainerSize();
        }

        /// <summary>
        /// Moves content by the difference between the anchor's saved world position and that
        /// item's current position. Does nothing when the item has no live widget.
        /// </summary>
        private void SetContainerMemorizedPosition()
        {
            if(_layout == null || _scrollView == null || _lastPositionAnchor == null)
            {
                return;
            }
            var pos = LayoutItemByDataIndex(_lastPositionAnchor.ElementIdx);
            if(pos != null)
            {
                _scrollView.MoveAbsolute(_lastPositionAnchor.WorldPos - pos.transform.position);
            }
        }

        /// <summary>
        /// Sets only the layout-axis dimension, taken from the layout's measured extent and
        /// truncated to int (e.g. 512.7 becomes 512). The cross-axis dimension is kept as it is.
        /// </summary>
        private void UpdateContainerSize()
        {
            switch(LayoutType)
            {
                case ControlsLayoutType.Vertical:
                    _container.SetDimensions((int)_container.localSize.x, (int)Layout.Height);
                    break;
                case ControlsLayoutType.Horizontal:
                    _container.SetDimensions((int)Layout.Width, (int)_container.localSize.y);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Reuses the last pooled widget by reactivating it and resubscribing its cache, or
        /// instantiates Template as a child when the pool is empty. New widgets get anchors and a
        /// cache entry, and an ItemDataContext is added if the template lacks one. item is assigned
        /// inside the callback, so a template without a UIWidget leaves it null.
        /// </summary>
        private UIWidget GetFreeGameObject()
        {
            UIWidget item = null;
            if(_controlsPool.Count == 0)
            {
                gameObject.AddChildWithInit(Template, go =>
                {
                    item = go.GetComponent<UIWidget>();
                    var itemContext = go.GetComponent<ItemDataContext>() ?? go.AddComponent<ItemDataContext>();
                    if(item != null)
                    {
                        SetControlAnchors(item);
                        _widgetSubscribers[item] = new LaoyutItemCache(item, Layout)
                            {
                                Context = itemContext,
                                Controller = this,
                            };
                    }
                }, true);
            }
            else
            {
                int index = _controlsPool.Count - 1;
                item = _controlsPool[index];
                _controlsPool.RemoveAt(index);
                NGUITools.SetActiveSelf(item.gameObject, true);
                LaoyutItemCache handler;
                if(_widgetSubscribers.TryGetValue(item, out handler))
                {
                    handler.Enable();
                }
            }
            return item;
        }

        /// <summary>
        /// Only active widgets are pooled, so freeing the same widget twice adds it only once. Its
        /// NguiItemDataContext is cleared and its cache is unsubscribed, so a pooled widget stops
        /// reporting size changes.
        /// </summary>
        private void FreeGameObject(UIWidget o)
        {
            if(o != null && o.gameObject.activeSelf)
            {
                o.name = "unused";
                NGUITools.SetActiveSelf(o.gameObject, false);
                _controlsPool.Add(o);
                var dataContext = o.GetComponent<Binding.Core.NguiItemDataContext>();
                if(dataContext != null)
                {
                    dataContext.SetContext(null);
                }

                LaoyutItemCache handler;
                if(!_widgetSubscribers.TryGetValue(o, out handler))
                {
                    return;
                }
                handler.Disable();
            }
        }

        /// <summary>
        /// Unsubscribes every cache and forgets all widgets. With destroyObjects set, only the
        /// pooled (inactive) widgets are destroyed, never the live ones.
        /// </summary>
        private void PurgePool(bool destroyObjects)
        {
            foreach(var pair in _widgetSubscribers)
            {
                pair.Value.Disable();
            }
            _widgetSubscribers.Clear();
            foreach(UIWidget widget in _controlsPool)
            {
                if(destroyObjects && widget.gameObject)
                {
                    Destroy(widget.gameObject);
                }
            }
            _controlsPool.Clear();
        }

        /// <summary>
        /// Builds the engine for LayoutType and registers this controller as its provider; an
        /// unknown type gives null.
        /// </summary>
        private LayoutBase<UIWidget> InitLayout()
        {
            LayoutBase<UIWidget> layout;
            switch(LayoutType)
            {
                case ControlsLayoutType.Vertical:
                    layout = new VerticalVirtualLayout<UIWidget>();
                    break;
                case ControlsLayoutType.Horizontal:
                    layout = new HorizontalVirtualLayout<UIWidget>();
                    break;
                default:
                    return null;
            }
            layout.Provider = this;
            return layout;
        }

        /// <summary>
        /// Stretches each new widget across the container's cross axis with zero insets: left and
        /// right for vertical lists, top and bottom for horizontal ones. The anchor update mode is
        /// set for either layout type, but anchor targets are set only when UseAnchors is on.
        /// </summary>
        private void SetControlAnchors(UIWidget widget)
        {
            switch(LayoutType)
            {
                case ControlsLayoutType.Vertical:
                    widget.updateAnchors = AnchorUpdate;
                    if(UseAnchors)
                    {
                        widget.leftAnchor.target = transform;
                        widget.leftAnchor.rect = _container;
                        widget.rightAnchor.target = transform;
                        widget.rightAnchor.rect = _container;
                        widget.rightAnchor.absolute = 0;
                        widget.leftAnchor.absolute = 0;
                    }
                    break;
                case ControlsLayoutType.Horizontal:
                    widget.updateAnchors = AnchorUpdate;
                    if(UseAnchors)
                    {
                        widget.topAnchor.target = transform;
                        widget.topAnchor.rect = _container;
                        widget.bottomAnchor.target = transform;
                        widget.bottomAnchor.rect = _container;
                        widget.bottomAnchor.absolute = 0;
                        widget.topAnchor.absolute = 0;
                    }
                    break;
                default:
                    break;
            }
            widget.UpdateAnchors();
        }

        /// <summary>
        /// Anchors on the middle realized index, with halves rounded up. For example, indices 3 to
        /// 8 give 5.5, which rounds to 6, and the result is capped at newCollectionSize-1. If that
        /// index has no live widget, the anchor is cleared.
        /// </summary>
        private void RememberPosition(int newCollectionSize)
        {
            double middleIndex = (Layout.IndexEnd + Layout.IndexStart) / 2.0;
            var posIndex = (int)Math.Round(middleIndex, MidpointRounding.AwayFromZero);
            posIndex = Math.Min(posIndex, newCollectionSize - 1);
            var posObj = LayoutItemByDataIndex(posIndex);
            if(posObj != null)
            {
                if(_lastPositionAnchor == null)
                {
                    _lastPositionAnchor = new PositionAnchor();
                }
                _lastPositionAnchor.ElementIdx = posIndex;
                _lastPositionAnchor.WorldPos = posObj.transform.position;
                return;
            }
            ClearPosition();
        }

        private void ClearPosition()
        {
            _lastPositionAnchor = null;
        }

        /// <summary>
        /// When the layout reports the offset as start-to-end, the edge counts as reached if index
        /// 0 is the first realized item. Otherwise it counts as reached if the last data index is
        /// the final realized item.
        /// </summary>
        private bool GetIsLastIndex(Vector3 offset)
        {
            if(_layout == null)
            {
                return false;
            }
            var result = _layout.IsOffsetFromStartToEnd(offset);
            return result
                       ? _layout.IndexStart == 0
                       : _layout.IndexEnd == _count - 1;
        }
    }
}
