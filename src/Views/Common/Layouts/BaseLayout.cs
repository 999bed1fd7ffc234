/*
 * Base for layouts that arrange child widgets under a validated flag. Enabling, Execute, the first
 * panel subscription and widgets added to or removed from this transform under its panel all clear
 * the flag. Validate, run each Update and once in LateUpdate after start or a panel change, then
 * recollects children and calls RepositionChildren until the flag is cleared again. Children are
 * direct child transforms with an enabled UIWidget, sorted by LayoutSort or by depth; those marked
 * SkipLayout are watched but not laid out. A child's size or alpha change repositions at once
 * unless a reposition or an enumeration is in progress, and resets propagate to nested layouts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Views.Common.Utils;
using Assets.Views.Controls.Layouts;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Views.Common.Layouts
{
    public abstract class BaseLayout : InstantiateInitBehaviour
    {
        public bool Log;
        [ObservableProperty(EditedCallbackName = "Execute")]
        public Vector2 Gap;
        [ObservableProperty(EditedCallbackName = "Execute")]
        public bool ConsiderWidgetsAlpha;
       
        protected UIWidget LayoutWidget;
        protected LayoutSort LayoutSort;
        
        private UIPanel _panel;
        
        /// <summary>
        /// Blocks a child-change callback from re-entering a reposition that is already running.
        /// </summary>
        private bool _repositioning;   
        private bool _validated;

        private bool _subscribed;

        private bool _needValidateOnLateUpdate;
        /// <summary>
        /// Accumulated reasons, read only by TryLog and cleared at each reposition.
        /// </summary>
        private UpdateType _validateReason;

        /// <summary>
        /// Flags combine; for example, OnEnable plus AfterSubscribe logs as 5.
        /// </summary>
        [Flags]
        private enum UpdateType
        {
            None = 0,
            OnEnable = 1,
            Force = 2,
            AfterSubscribe = 4,
            OnChildWidgetChanged = 8,
            OnWidgetsChanged = 16,
            ForcedAfterFrame = 32,
            ResetFromParent = 64
        }

        /// <summary>
        /// Laid-out children, kept in sort order.
        /// </summary>
        readonly List<LayoutTarget> _children = new List<LayoutTarget>();
        /// <summary>
        /// Children with SkipLayout; they are only tracked so their handlers can be removed.
        /// </summary>
        readonly List<UIWidget> _skippedWidgets = new List<UIWidget>();
        private bool _childrenValidated;

        public event Action OnRepostion;

        protected abstract void RepositionChildren();
        
        public virtual int ChildrenCount { get; private set; }

        /// <summary>
        /// Starts at 0, so Enumerating reads true until a GetChildren enumeration runs to its end
        /// and sets it to -1; until then OnChildChanged ignores changes.
        /// </summary>
        protected int EnumerationIndex { get; private set; }
        protected bool Enumerating { get { return EnumerationIndex >= 0; } }

        protected override void OnStarting()
        {
            // Makes the first LateUpdate validate even if Update has already done so.
            _needValidateOnLateUpdate = true;
        }

        protected void Update()
        {
            // Cheap once validated; it only retries the subscription.
            Validate();
        }

        protected void LateUpdate()
        {
            if (_needValidateOnLateUpdate)
            {
                Validate();
                _needValidateOnLateUpdate = false;
            }
        }

        protected sealed override void OnEnabling()
        {
            ResetValidated(true, UpdateType.OnEnable);
        }

        protected void OnDisable()
        {
            // Unhooks the child and panel handlers so that a disabled layout reacts to nothing.
            ClearChildren();
            Unsubscribe();
        }

        [UsedImplicitly]
        [ContextMenu("Execute Reposition")]
        public void Execute()
        {
            // Forces a recollect and reposition even when already validated.
            ResetValidated(true, UpdateType.Force);
            Validate();
        }

        public void Validate()
        {         
            // Runs before the flag check so a subscription is retried until a panel exists. A
            // successful subscription resets the flag, so the first one always triggers a layout.
            LazySubscribe();

            if (_validated) return;

            CollectChildren();

            // Set before repositioning, so a reset raised during RepositionChildren schedules a
            // fresh pass.
            _validated = true;        
            RepositionChildrenImpl();
        }

        /// <summary>
        /// Lazy iterator: it does nothing until enumerated. Each nested layout is validated before
        /// its widget is yielded, so its size is final when the parent reads it.
        /// </summary>
        protected IEnumerable<UIWidget> GetChildren()
        {
            if (!_childrenValidated) CollectChildren();
            EnumerationIndex = 0;

            for (var i = 0; i < _children.Count; i++)
            {
                EnumerationIndex = i;
                var target = _children[i];
                if (!target.GetIsEnabled(ConsiderWidgetsAlpha)) continue;

                target.Validate();

                yield return target.Widget;
            }

            EnumerationIndex = -1;
        }

        private void CollectChildren()
        {
            if (_childrenValidated) return;

            ClearChildren();

            // Only direct children are considered; deeper descendants belong to nested layouts.
            foreach (Transform child in transform)
            {
                var w = child.GetComponent<UIWidget>();
                if (!w) continue;
                var target = new LayoutTarget {Widget = w};

                if (!target.GetIsEnabled(ConsiderWidgetsAlpha)) continue;
                // Subscribes before the SkipLayout check, so skipped widgets also trigger
                // repositioning.
                w.OnSizeChanged += OnChildChanged;
                if (ConsiderWidgetsAlpha)
                    w.FinalAlphaChanged += OnChildChanged;

                var skipLayout = child.GetComponent<SkipLayout>();
                if (skipLayout)
                {
                    _skippedWidgets.Add(w);
                    continue;
                }

                target.Layout = child.GetComponent<BaseLayout>();
                _children.Add(target);
            }

            // Sorting happens once per collect, so order changes are picked up only after a reset.
            _children.Sort(SortImpl);
            ChildrenCount = _children.Count;
            TryLog("BaseLayout COLLECT, count = " + ChildrenCount);

            _childrenValidated = true;
        }

        private void ClearChildren()
        {
            foreach (var c in _children)
            {
                if (!c.Widget) continue;
                c.Widget.OnSizeChanged -= OnChildChanged;
                c.Widget.FinalAlphaChanged -= OnChildChanged;
            }
            foreach (var s in _skippedWidgets)
            {
                if (!s) continue;
                s.OnSizeChanged -= OnChildChanged;
                s.FinalAlphaChanged -= OnChildChanged;
            }
            _skippedWidgets.Clear();
            _children.Clear();
            _childrenValidated = false;
        }

        /// <summary>
        /// Only nested layouts collected into _children receive the reset; skipped or uncollected
        /// ones are not reached.
        /// </summary>
        private void ResetValidated(bool resetChildren, UpdateType reason)
        {
            if (resetChildren) _childrenValidated = false;
            _validated = false;
            _validateReason |= reason;

            for (int i = 0; i < _children.Count; i++)
            {
                var target = _children[i];
                if (!target.Layout) continue;
                target.Layout.ResetValidated(resetChildren, reason | UpdateType.ResetFromParent);
            }
        }

        private void LazySubscribe()
        {
            if (_subscribed) return;
            LayoutWidget = GetComponent<UIWidget>();
            LayoutSort = GetComponent<LayoutSort>();
            // Returns without marking the subscription done, so the next Validate tries again.
            if (!LayoutWidget || !LayoutWidget.panel) return;
            _panel = LayoutWidget.panel;
            _panel.OnWidgetAdded += PanelWidgetsChanged;
            _panel.OnWidgetRemoved += PanelWidgetsChanged;
            _subscribed = true;

            ResetValidated(true, UpdateType.AfterSubscribe);
        }

        private void Unsubscribe()
        {
            if (!_subscribed || !_panel) return;
            _panel.OnWidgetAdded -= PanelWidgetsChanged;
            _panel.OnWidgetRemoved -= PanelWidgetsChanged;
            _subscribed = false;
        }

        /// <summary>
        /// Repositions the current list immediately without recollecting.
        /// </summary>
        private void OnChildChanged()
        {
            if (Enumerating || _repositioning) return;
            _validateReason |= UpdateType.ForcedAfterFrame;
            RepositionChildrenImpl();
        }

        private void PanelWidgetsChanged(UIWidget uiWidget)
        {
            // Ignores widgets that are not direct children of this layout.
            if (object.ReferenceEquals(uiWidget, null) || !object.ReferenceEquals(uiWidget.transform.parent, transform)) return;
            ResetValidated(true, UpdateType.OnWidgetsChanged);
            // Schedules validation in LateUpdate so the change is laid out in the same frame.
            _needValidateOnLateUpdate = true;
        }

        protected void CallOnRepostion()
        {
            if (OnRepostion != null) OnRepostion();
        }

        private void RepositionChildrenImpl()
        {
            _repositioning = true;

            // Recounts only active children; unlike collection, it ignores alpha.
            ChildrenCount =
                _children.Count(t => t.Widget && t.Widget.gameObject.activeSelf && t.Widget.gameObject.activeInHierarchy);

            TryLog("BaseLayout REPOSITION, count = " + ChildrenCount);
            _validateReason = UpdateType.None;
            RepositionChildren();
            _repositioning = false;
        }

        protected void SetPosition(UIWidget w, float x, float y)
        {
            // Floors to whole units; for example, 10.7 becomes 10 and -3.2 becomes -4.
            w.transform.localPosition = new Vector3(Mathf.Floor(x), Mathf.Floor(y));
            w.Invalidate(true);
        }

        private int SortImpl(LayoutTarget a, LayoutTarget b)
        {
            return SortWidgets(a.Widget, b.Widget);
        }

        protected virtual int SortWidgets(UIWidget w1, UIWidget w2)
        {
            // ReSharper disable UseNullPropagation
            if (LayoutSort != null)
                return LayoutSort.SortFunction(w1, w2);
            // ReSharper restore UseNullPropagation
            return SortWidgtesByDepth(w1, w2);
        }

        protected static int SortWidgtesByDepth(UIWidget w1, UIWidget w2)
        {
            // Ascending depth; depths 5 and 2 give 3, so the widget at depth 2 sorts first.
            return w1.depth - w2.depth;
        }

        protected static int SortWidgetsByDepthReverse(UIWidget w1, UIWidget w2)
        {
            return w2.depth - w1.depth;
        }

        private void TryLog(string message)
        {
            // ReSharper disable ExplicitCallerInfoArgument
            if (!Log)
                return;
            // Logs the frame number, the accumulated reasons and the message.
            Debug.LogWarning(string.Format("{0} [{1}]: {2}", Time.frameCount, _validateReason, message), gameObject);
            // ReSharper restore ExplicitCallerInfoArgument
        }

        private class LayoutTarget
        {
            public UIWidget Widget;
            public BaseLayout Layout;

            /// <summary>
            /// With considerAlpha, the widget must also be visible, so faded-out widgets drop out
            /// of the layout.
            /// </summary>
            public bool GetIsEnabled(bool considerAlpha)
            {
                return Widget && (!considerAlpha || Widget.isVisible) && Widget.gameObject.activeSelf
                       && Widget.gameObject.activeInHierarchy;
            }

            public void Validate()
            {
                // Validates the nested layout first so the anchors update against its final size.
                if (Layout)
                    Layout.Validate();

                Widget.UpdateAnchors();
            }
        }
    }
}
