/*
 * Spreads children along one axis at a fixed step computed from the layout's length and the child
 * count, without resizing anything. The layout pivot is forced to Left before each pass, so the
 * horizontal pass starts at the left edge and centers children vertically. With IncludeBorders the
 * first and last children sit on the ends; without it the length is split into count + 1 equal
 * parts.
 */
using Assets.Views.Common.Layouts;
using Assets.Views.Controls.Layouts;


using Assets.Model.Base;
using Assets.Views.Common.Utils;

using UnityEngine;

namespace Assets.Views.Common.Layouts
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(UIWidget))]
    [AddComponentMenu("Braredex/UI/Layouts/Justified Line Layout")]
    public class JustifiedLineLayout : BaseLayout
    {
        public enum ControlsLayoutType
        {
            Vertical,
            Horizontal
        }

        public ControlsLayoutType LayoutType;
        public bool IncludeBorders;
        public bool IncludeItemWidth;

        /// <summary>
        /// With a Vertical layout and no LayoutSort, children are ordered by
        /// SortWidgetsByDepthReverse instead of the base ordering.
        /// </summary>
        protected override int SortWidgets(UIWidget w1, UIWidget w2)
        {
            if (LayoutType == ControlsLayoutType.Vertical && LayoutSort == null)
            {
                return SortWidgetsByDepthReverse(w1, w2);
            }

            return base.SortWidgets(w1, w2);
        }


        protected override void RepositionChildren()
        {
            var isVerticalLayout = LayoutType == ControlsLayoutType.Vertical;
            LayoutWidget.pivot = UIWidget.Pivot.Left;
            LayoutWidget.UpdateAnchors();

            var widgetsCount = AotFixes.AotCount(GetChildren());
    
            // With no children it returns before any positioning and without calling
            // CallOnRepostion.
            if (widgetsCount == 0) return;

            var sizableSideLength = isVerticalLayout ? LayoutWidget.localSize.y : LayoutWidget.localSize.x;
            var additionalOffset = IncludeBorders ? -1 : 1;
            // Length 300 with 2 children gives a step of 300/3 = 100 without borders (positions
            // 100, 200) and 300/1 = 300 with borders (0, 300). Max keeps a single child with
            // borders from dividing by 0.
            var fixedGap = sizableSideLength/Mathf.Max(widgetsCount + additionalOffset, 1);

            if (isVerticalLayout)
            {
                DoVerticalRepositon(fixedGap);
            }
            else
            {
                DoHorizontalRepositon(fixedGap);
            }
        }

        private void DoHorizontalRepositon(float fixedGap)
        {
            var layoutPivotOffset = NGUIMath.GetPivotOffset(LayoutWidget.pivot);

            var index = 0;
            bool isFirstElement = true;

            foreach (var widget in GetChildren())
            {
                if (isFirstElement)
                {
                    // The first child's width can widen the step once, before any child is placed.
                    CorrectGap(ref fixedGap, widget);
                    isFirstElement = false;
                }
                
                var widgetDynamicOffset = 0f;

                var widgetPivot = NGUIMath.GetPivotOffset(widget.pivot);
                var dynamicOffset = GetChildPosition(index, fixedGap);
                // Pivot Left has a y offset of 0.5, so this puts each child's vertical center on
                // the layout's origin line.
                var fixedOffset = (widget.localSize.y * widgetPivot.y) - widget.localSize.y * layoutPivotOffset.y;

                if (IncludeItemWidth)
                {
                    // Moves the child left by half its width.
                    widgetDynamicOffset = -1f * widget.width / 2f;
                }

                SetPosition(widget, dynamicOffset + widgetDynamicOffset, fixedOffset);
                index++;
            }

            CallOnRepostion();
        }

        private void DoVerticalRepositon(float fixedGap)
        {
            var layoutPivotOffset = NGUIMath.GetPivotOffset(LayoutWidget.pivot);

            var index = 0;
            bool isFirstElement = true;

            foreach (var widget in GetChildren())
            {
                if (isFirstElement)
                {
                    CorrectGap(ref fixedGap, widget);
                    isFirstElement = false;
                }

                var widgetPivot = NGUIMath.GetPivotOffset(widget.pivot);
                // Pivot Left has an x offset of 0, so each child's left edge is put at x 0.
                var fixedOffset = (widget.localSize.x * widgetPivot.x) - widget.localSize.x * layoutPivotOffset.x;
                var yOffset = GetChildPosition(index, fixedGap);

                SetPosition(widget, fixedOffset, yOffset);
                index++;
            }

            CallOnRepostion();
        }

        /// <summary>
        /// With borders the position is index * step; otherwise it is (index + 1) * step, leaving
        /// one step before the first child.
        /// </summary>
        private float GetChildPosition(int index, float fixedGap)
        {
            var elementOffsetMultiplier = IncludeBorders ? index : index + 1;

            return elementOffsetMultiplier * fixedGap;
        }

        /// <summary>
        /// The step grows by a quarter of the first child's width, so 40 wide adds 10. The width is
        /// used in both orientations.
        /// </summary>
        private void CorrectGap(ref float gap, UIWidget firstWidget)
        {
            if (IncludeItemWidth)
            {
                gap = gap + (firstWidget.localSize.x/4);
            }
        }
    }
}
