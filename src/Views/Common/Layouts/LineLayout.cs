/*
 * Lays children out in a single row or column, matching the line and the layout widget in one of
 * two ways. Resize Children divides the layout's length among the children and resizes them.
 * Resize Widget sums the children and resizes the layout to fit. Both then pass a length to the
 * positioning pass for the axis. That pass uses it only to find where the line starts for the
 * layout's pivot, then places children one after another with StartOffset, Gap or a child's
 * LayoutGap between them.
 */
using System;
using System.Linq;

using Assets.Model.Base;
using Assets.Views.Common.Utils;

using UnityEngine;

namespace Assets.Views.Common.Layouts
{
    [ExecuteInEditMode]
    [AddComponentMenu("Braredex/UI/Layouts/Line Layout")]
    [RequireComponent(typeof(UIWidget))]
    public class LineLayout : BaseLayout
    {
        /////////////////////////////////////////////////////////////////////////////////////////////////////
        #region Types

        public enum ControlsLayoutType
        {
            Vertical,

            Horizontal
        }

        /// <summary>
        /// Widget sizes the layout to its children; Children sizes the children to the layout.
        /// </summary>
        public enum ResizeType
        {
            Widget,
            Children
        }

        #endregion Types
        /////////////////////////////////////////////////////////////////////////////////////////////////////

        /////////////////////////////////////////////////////////////////////////////////////////////////////
        #region Editor columns

        [ObservableProperty(EditedCallbackName = "Execute")]
        public Vector2 StartOffset;

        /// <summary>
        /// Only the axis component is used. It is added to the total in Resize Widget and taken
        /// from the space in Resize Children; positioning never reads it.
        /// </summary>
        [ObservableProperty(EditedCallbackName = "Execute")]
        public Vector2 EndOffset;

        [ObservableProperty(EditedCallbackName = "Execute")]
        public ControlsLayoutType LayoutType;
 
        /// <summary>
        /// Lower bound on the layout's size, applied only in Resize Widget mode and only on axes
        /// that mode resizes.
        /// </summary>
        [ObservableProperty(EditedCallbackName = "Execute")]
        public Vector2 MinSize;

        [ObservableProperty(EditedCallbackName = "Execute")]
        public ResizeType Resize;

        #endregion Editor columns
        /////////////////////////////////////////////////////////////////////////////////////////////////////

        protected override int SortWidgets(UIWidget w1, UIWidget w2)
        {
            // The vertical pass stacks the first child lowest, and this ordering decides which
            // child that is when no LayoutSort is present.
            if (LayoutType == ControlsLayoutType.Vertical && LayoutSort == null)
            {
                return SortWidgetsByDepthReverse(w1, w2);
            }

            return base.SortWidgets(w1, w2);
        }


        protected override void RepositionChildren()
        {
            switch (Resize)
            {
                case ResizeType.Children:
                    ResizeChildren();
                    break;
                case ResizeType.Widget:
                    ResizeLayout();
                    break;
            }
        }

        /// <summary>
        /// Every child gets an equal integer share of the length left after StartOffset, EndOffset
        /// and one shared gap between each pair. Each child's cross-axis size is set to the
        /// layout's.
        /// </summary>
        private void ResizeChildren()
        {
            var isVerticalLayout = LayoutType == ControlsLayoutType.Vertical;
            var sizableSideLength = isVerticalLayout ? LayoutWidget.localSize.y : LayoutWidget.localSize.x;
            var childs = GetChildren().ToList();
            var widgetsCount = AotFixes.AotCount(childs);
    
            if (widgetsCount == 0) return;

            var differentBorders = isVerticalLayout ? StartOffset.y + EndOffset.y : StartOffset.x + EndOffset.x;
            var borderGaps = (isVerticalLayout ? Gap.y : Gap.x)*( widgetsCount - 1 );

            // The int cast truncates: length 100 with no offsets or gaps and 3 children gives 33
            // each.
            var childSize = (int) ((sizableSideLength - differentBorders - borderGaps) / widgetsCount);

            // Start and end offsets are taken out here too, so the offset holds only the remainder,
            // shared as extra size on the first and last child.
            var offset = (int) (sizableSideLength - differentBorders - borderGaps - (childSize*widgetsCount));

            var index = 0;

            foreach (var widget in childs)
            {
                if (widget == null || widget.gameObject.activeSelf == false)
                {
                    continue;
                }

                // GetChildren already leaves out inactive children, so the index and widgetsCount
                // count the same children and the last one gets its share.
                var firstOrLastChildSize = childSize;

                if (index == 0)
                {
                    // The remainder is split with the larger half going to the first child, so a
                    // remainder of 1 on 100/3 gives sizes 34, 33, 33.
                    firstOrLastChildSize += offset % 2 == 0 ? offset/2 : (offset/2) + 1;
                }
                else if (index == widgetsCount - 1)
                {
                    firstOrLastChildSize += offset/2;
                }

                index++;

                if (isVerticalLayout)
                {
                    widget.SetDimensions(LayoutWidget.width, firstOrLastChildSize);
                }
                else
                {
                    widget.SetDimensions(firstOrLastChildSize, LayoutWidget.height);
                }
            }

            if (isVerticalLayout)
            {
                // The layout's own length is passed on, so the pivot start matches its size.
                DoVerticalRepositon(sizableSideLength);
            }
            else
            {
                DoHorizontalRepositon(sizableSideLength);
            }
        }

        /// <summary>
        /// Sums child lengths, gaps, StartOffset and EndOffset along the axis and keeps the largest
        /// cross-axis size. It then sizes the layout on each axis not anchored on both sides, never
        /// below MinSize. Horizontal example: StartOffset 5, EndOffset 5, Gap 10 and two children
        /// 40 wide give 5+40+10+40+5 = 100.
        /// </summary>
        private void ResizeLayout()
        {
            float maxWidth = 0f, totalLength = 0f;
            bool isVerticalLayout = LayoutType == ControlsLayoutType.Vertical;

            var index = 0;

            foreach (var widget in GetChildren())
            {
                if (widget == null || widget.gameObject.activeSelf == false)
                {
                    continue;
                }

                maxWidth = Math.Max(maxWidth, isVerticalLayout ? widget.localSize.x : widget.localSize.y);
                totalLength += isVerticalLayout ? widget.localSize.y : widget.localSize.x;

                // A LayoutGap replaces the shared Gap in the length total; StartOffset is still
                // added on the first child.
                var gap = widget.GetComponent<LayoutGap>();
                if (gap != null)
                {
                    totalLength += isVerticalLayout ? gap.Gap.y : gap.Gap.x;
                    if (index == 0)
                        totalLength += isVerticalLayout ? StartOffset.y : StartOffset.x;
                }
                else
                {
                    if (index != 0)
                        totalLength += isVerticalLayout ? Gap.y : Gap.x;
                    else
                        totalLength += isVerticalLayout ? StartOffset.y : StartOffset.x;
                }
                index++;
            }
            totalLength += isVerticalLayout ? EndOffset.y : EndOffset.x;

            var dimensions = isVerticalLayout ? new Vector2(maxWidth, totalLength) : new Vector2(totalLength, maxWidth);

            var shouldResizeHorizontally = LayoutWidget.leftAnchor.target == null || LayoutWidget.rightAnchor.target == null;
            var shouldResizeVertically = LayoutWidget.topAnchor.target == null || LayoutWidget.bottomAnchor.target == null;

            if (shouldResizeHorizontally || shouldResizeVertically)
            {
                var v = new Vector2();
                // A Clamp with float.MaxValue as the top acts only as a lower bound; an anchored
                // axis keeps its current size.
                v.x = shouldResizeHorizontally ? Mathf.Clamp(dimensions.x, MinSize.x, float.MaxValue) : LayoutWidget.width;
                v.y = shouldResizeVertically ? Mathf.Clamp(dimensions.y, MinSize.y, float.MaxValue) : LayoutWidget.height;

                LayoutWidget.SetDimensions((int) v.x, (int) v.y);
            }

            if (isVerticalLayout)
            {
                // Positions use the summed length, not the widget size that MinSize may have
                // raised, so with a centered pivot the children center on the content length.
                DoVerticalRepositon(totalLength);
            }
            else
            {
                DoHorizontalRepositon(totalLength);
            }
        }

        /// <summary>
        /// The start x comes from the pivot: 0 for left pivots, minus half the length for centered
        /// and minus the whole length for right. Each child's left edge goes at the running offset,
        /// which then moves past the child's width.
        /// </summary>
        private void DoHorizontalRepositon(float sizableSideLength)
        {

            var offset = 0f;
            var layoutPivotOffset = NGUIMath.GetPivotOffset(LayoutWidget.pivot);
            switch (LayoutWidget.pivot)
            {
                case UIWidget.Pivot.TopLeft:
                case UIWidget.Pivot.Left:
                case UIWidget.Pivot.BottomLeft:
                    offset = 0f;
                    break;
                case UIWidget.Pivot.Top:
                case UIWidget.Pivot.Center:
                case UIWidget.Pivot.Bottom:
                    offset = -sizableSideLength * 0.5f;
                    break;
                case UIWidget.Pivot.TopRight:
                case UIWidget.Pivot.Right:
                case UIWidget.Pivot.BottomRight:
                    offset = -sizableSideLength;
                    break;
            }

            var isFirst = true;
            foreach (var widget in GetChildren())
            {
                if (widget == null || widget.gameObject.activeSelf == false)
                {
                    continue;
                }

                // The first child gets StartOffset and its own LayoutGap if present, but never the
                // shared Gap.
                if (isFirst)
                {
                    offset += StartOffset.x;
                }

                var gap = widget.GetComponent<LayoutGap>();
                if (gap != null)
                {
                    offset += gap.Gap.x;
                }
                else
                {
                    if(!isFirst)
                        offset += Gap.x;
                }
                isFirst = false;

                var widgetPivot = NGUIMath.GetPivotOffset(widget.pivot);

                // The y puts the child's edge that matches the layout pivot on y 0: its top for
                // top pivots, its center for middle and its bottom for bottom pivots.
                SetPosition(widget, (widget.localSize.x*widgetPivot.x) + offset,
                    (widget.localSize.y*widgetPivot.y) - widget.localSize.y*layoutPivotOffset.y);

                offset += widget.localSize.x;
            }

            CallOnRepostion();
        }

        /// <summary>
        /// Stacks children bottom to top. The offset starts at minus the length for top pivots,
        /// minus half for middle and 0 for bottom. Each child's bottom edge goes at the offset
        /// before it moves up by the child's height, so with a top pivot and a matching length the
        /// last child ends at y 0.
        /// </summary>
        private void DoVerticalRepositon(float sizableSideLength)
        {
            var offset = 0f;
            var layoutPivotOffset = NGUIMath.GetPivotOffset(LayoutWidget.pivot);
            switch (LayoutWidget.pivot)
            {
                case UIWidget.Pivot.TopLeft:
                case UIWidget.Pivot.Top:
                case UIWidget.Pivot.TopRight:
                    offset = -sizableSideLength;
                    break;
                case UIWidget.Pivot.Left:
                case UIWidget.Pivot.Center:
                case UIWidget.Pivot.Right:
                    offset = -sizableSideLength * 0.5f;
                    break;
                case UIWidget.Pivot.BottomLeft:
                case UIWidget.Pivot.Bottom:
                case UIWidget.Pivot.BottomRight:
                    offset = 0f;
                    break;
            }

            var isFirst = true;

            foreach (var widget in GetChildren())
            {
                if (widget == null || widget.gameObject.activeSelf == false)
                {
                    continue;
                }

                if (isFirst)
                {
                    offset += StartOffset.y;
                }

                var gap = widget.GetComponent<LayoutGap>();
                if (gap != null)
                {
                    offset += gap.Gap.y;
                }
                else
                {
                    if (!isFirst)
                        offset += Gap.y;
                }
                isFirst = false;
                var widgetPivot = NGUIMath.GetPivotOffset(widget.pivot);

                var widgetSize = widget.localSize;

                // The x puts the child's edge that matches the layout pivot's horizontal side on x
                // 0, as the horizontal pass does for y.
                SetPosition(widget, 
                    widgetSize.x*widgetPivot.x - widgetSize.x*layoutPivotOffset.x, 
                    widgetSize.y*widgetPivot.y + offset);

                offset += widgetSize.y;
            }

            CallOnRepostion();
        }
    }
}
