/*
 * Watches this object's UIWidget size for a Bottom-pivot VirtualLayoutController. It switches the
 * parent UIScrollView's content pivot to TopLeft when the content fits the panel height and to
 * BottomLeft when it doesn't, resetting the scroll position in both cases. Awake throws if a
 * required component is missing or the pivot isn't Bottom. An object without a parent is skipped
 * and never subscribes.
 */
using System;
using UnityEngine;

namespace Assets.Views.Base.Common.Layouts.Virtual
{
    /// <summary>
    /// Модифицирует позицию ScrollView при изменении размером контента во избежании "заикания"
    /// Только для случаев ScrollView.ContentPivot && VirtualLayoutController.LayoutPivot == Bottom && Horizontal
    /// </summary>
    public class VirtualLayoutNotFitHelper : MonoBehaviour
    {
        private UIScrollView _scrollView;
        private UIWidget _widget;
        private VirtualLayoutController _vlController;
        
        protected virtual void Awake()
        {
            if(transform.parent == null)
            {
                return;
            }
            
            _scrollView = transform.parent.GetComponent<UIScrollView>();
            if(_scrollView == null)
            {
                throw new InvalidOperationException("Cant find UIScrollView component on parent");
            }

            _widget = GetComponent<UIWidget>();
            if(_widget == null)
            {
                throw new InvalidOperationException("Cant find UIWidget component");
            }

            _vlController = GetComponent<VirtualLayoutController>();
            if (_vlController == null)
            {
                throw new InvalidOperationException("Cant find VirtualLayoutController component");
            }

            if (_vlController.LayoutPivot != VirtualLayoutController.ControlsLayoutPivot.Bottom)
            {
                throw new InvalidOperationException("Componen requires VirtualLayoutController::LayoutPivot == Bottom");
            }
            
            _widget.OnSizeChanged += Widget_OnSizeChanged;
        }

        protected virtual void Widget_OnSizeChanged()
        {
            ProcessPivotPosition();
        }

        /// <summary>
        /// Unlike the controller's own check, this one runs on every size change, scrolling
        /// included, and resets the position in both branches.
        /// </summary>
        protected virtual void ProcessPivotPosition()
        {
            if(this._vlController.LayoutPivot != VirtualLayoutController.ControlsLayoutPivot.Bottom)
                return;

            if(this._scrollView.panel == null)
                return;

            // A height of 0 is ignored. For example, 300-high content in a 400-high panel is
            // pinned to TopLeft, while 500-high content uses BottomLeft.
            if(_widget.height != 0)
            {
                if((double)this._widget.height <= (double)this._scrollView.panel.height)
                {
                    this._scrollView.contentPivot = UIWidget.Pivot.TopLeft;
                    this._scrollView.ResetPosition();
                }
                else
                {
                    this._scrollView.contentPivot = UIWidget.Pivot.BottomLeft;
                    this._scrollView.ResetPosition();
                }
            }
        }

        protected void OnDestroy()
        {
            if(_widget != null)
            {
                _widget.OnSizeChanged -= Widget_OnSizeChanged;
            }
        }

    }
}
