/*
 * Arranges the child widgets of a UIWidget into a grid. The grid is either a flow, where children
 * keep their own sizes and wrap into rows or columns, or a static grid of equal cells sized to the
 * largest child. RepositionChildren picks one of three passes from UseFlowLayout and FillType.
 * Each flow pass places children relative to the layout's top-left corner while totalling the
 * occupied size, resizes the layout on any axis not anchored on both sides, shifts every child so
 * the block lines up with the layout's pivot, and then calls CallOnRepostion. The static pass
 * sizes the layout from cell and line counts, then puts each child in its cell.
 */
using System.Collections.Generic;
using System.Linq;

using Assets.Views.Common.Utils;

using UnityEngine;

namespace Assets.Views.Common.Layouts
{
    [RequireComponent(typeof(UIWidget))]
    [ExecuteInEditMode]
    [AddComponentMenu("Braredex/UI/Layouts/Grid Layout")]
    public class GridLayout : BaseLayout
    {
        ///////////////////////////////////////////////////////////////////////////////////////////////////
        #region Fields 

    	[ObservableProperty(EditedCallbackName = "Execute")]
        public GridFillType FillType;
    	/// <summary>
    	/// Children per row, or per column with Vertical fill. A value of 0 lets the layout's own
    	/// width or height decide where lines wrap, and in the static grid how many cells fit.
    	/// </summary>
    	[ObservableProperty(EditedCallbackName = "Execute")]
        public int MaxPerLine;

        /// <summary>
        /// Read only by the horizontal flow pass. There each row is shifted by its own width
        /// instead of the widest row's, so rows line up with the pivot one by one.
        /// </summary>
        [Tooltip("Flow Layout Only")]
        [ObservableProperty(EditedCallbackName = "Execute")]
        public bool UseCenterAlign;

        /// <summary>
        /// When false, the static equal-cell grid is used and UseCenterAlign has no effect.
        /// </summary>
        [ObservableProperty(EditedCallbackName = "Execute")]
        public bool UseFlowLayout = true;

        /// <summary>
        /// Row widths from the current horizontal flow pass, keyed by the index of the last child
        /// in each row. They are filled in the first loop, read through GetRowWidth in the second
        /// loop, then cleared.
        /// </summary>
        private readonly Dictionary<int, float> _repositionDict = new Dictionary<int, float>();

        #endregion Fields
        ///////////////////////////////////////////////////////////////////////////////////////////////////

        protected override void RepositionChildren()
        {
            if (UseFlowLayout)
            {
                if (FillType == GridFillType.Vertical)
                {
                    DoVerticalFlowRepositon();    
                }
                else
                {
                    DoHorizontalFlowRepositon();    
                }
            }
            else
            {
                DoStaticReposition();    
            }
        }

        /// <summary>
        /// Places children left to right. A new row starts when MaxPerLine children are in it or,
        /// with MaxPerLine 0, when the next child would reach the layout's width.
        /// currentHorizontalSize is the x where the next child starts and includes a trailing
        /// Gap.x. currentVerticalSize is the tallest child in the row, and totalHeight is the
        /// finished rows plus their gaps.
        /// </summary>
        private void DoHorizontalFlowRepositon()
        {
            int elementsInLine = 0;
            float currentHorizontalSize = 0;
            float currentVerticalSize = 0;

            float totalWidth = 0;
            float totalHeight = 0;

            foreach (var widget in GetChildren())
            {
                if (widget == null || widget.gameObject.activeSelf == false)
                {
                    continue;
                }

                var nextHorizontalSize = currentHorizontalSize + widget.localSize.x;
                // A forced wrap needs MaxPerLine 0 and a layout width above 0. The test uses >=,
                // so with width 200, no gap and children 100 wide, the second child already
                // reaches 200 and starts a new row.
                var isForceToNextLine = MaxPerLine == 0 && LayoutWidget.localSize.x > 0 && nextHorizontalSize >= LayoutWidget.localSize.x;
                // Width of the row so far without its trailing gap; it is stored for the previous
                // row when this child wraps.
                var lastRowWidth = currentHorizontalSize - Gap.x;
                
                // The wrap happens before this child is placed, so the child opens the new row at
                // x 0, below the finished row.
                if (isForceToNextLine)
                {
                    totalWidth = Mathf.Max(totalWidth, currentHorizontalSize);
                    totalHeight += currentVerticalSize + Gap.y;
                    currentVerticalSize = 0;
                    currentHorizontalSize = 0;
                }

                currentVerticalSize = Mathf.Max(widget.localSize.y, currentVerticalSize);

                var widgetPivot = NGUIMath.GetPivotOffset(widget.pivot);
                // The child's left edge goes to currentHorizontalSize and its top edge to
                // -totalHeight, whatever the child's own pivot.
                SetPosition(widget,
                            (widget.localSize.x * widgetPivot.x) + currentHorizontalSize,
                            (widget.localSize.y * widgetPivot.y) - totalHeight - widget.localSize.y);

                currentHorizontalSize += widget.localSize.x;

                // The last child closes the final row and stores its width. The loop stops here,
                // so the line-full test below never runs for it.
                if (EnumerationIndex == ChildrenCount - 1)
                {
                    totalHeight += currentVerticalSize;
                    totalWidth = Mathf.Max(totalWidth, currentHorizontalSize);

                    if (isForceToNextLine)
                    {
                        // When the last child itself wrapped, the row before it still needs its
                        // width stored under the previous index.
                        _repositionDict[EnumerationIndex - 1] = lastRowWidth;
                    }

                    _repositionDict[EnumerationIndex] = currentHorizontalSize;

                    break;
                }

                // The prefix ++ runs only when MaxPerLine > 0, because && stops at the first false
                // operand.
                var isLineFull = MaxPerLine > 0 && ++elementsInLine >= MaxPerLine;

                if (isLineFull || isForceToNextLine)
                {
                    elementsInLine = 0;
                    totalWidth = Mathf.Max(totalWidth, currentHorizontalSize);

                    // A full row is stored under this child's index, and the next child starts a
                    // new row. After a forced wrap the new row already began with this child, so
                    // only the previous row's width is stored.
                    if (!isForceToNextLine)
                    {
                        _repositionDict[EnumerationIndex] = currentHorizontalSize;
                        totalHeight += currentVerticalSize + Gap.y;
                        currentHorizontalSize = 0;
                    }
                    else
                    {
                        _repositionDict[EnumerationIndex - 1] = lastRowWidth;
                    }
                }

                // Adds the gap after this child unless the row was just reset to 0, so each new
                // row starts flush. The rounding treats tiny float leftovers as 0.
                if (Mathf.RoundToInt(currentHorizontalSize) != 0)
                {
                    currentHorizontalSize += Gap.x;
                }
            }

            // The width is set only when the layout is not anchored on both left and right; the
            // float total is truncated to int.
            if (LayoutWidget.leftAnchor.target == null || LayoutWidget.rightAnchor.target == null)
            {
                LayoutWidget.SetDimensions((int)totalWidth, LayoutWidget.height);
            }

            if (LayoutWidget.topAnchor.target == null || LayoutWidget.bottomAnchor.target == null)
            {
                LayoutWidget.SetDimensions(LayoutWidget.width, (int)totalHeight);
            }

            var layoutPivot = NGUIMath.GetPivotOffset(LayoutWidget.pivot);

            foreach (var widget in GetChildren())
            {
                // With UseCenterAlign, the child's own row width from GetRowWidth replaces
                // totalWidth in the horizontal shift.
                var horizontalPivotOffset = UseCenterAlign ? GetRowWidth(EnumerationIndex) : totalWidth;
                var offset = new Vector2(-horizontalPivotOffset * layoutPivot.x, -totalHeight * layoutPivot.y);
                var childPosition = widget.transform.localPosition;

                SetPosition(widget,
                            offset.x + childPosition.x,
                            offset.y + childPosition.y + totalHeight);
            }

            // Cleared after the second loop so the next pass starts empty.
            _repositionDict.Clear();
            CallOnRepostion();
        }

        /// <summary>
        /// Mirrors the horizontal flow with columns: children go top to bottom, each column is as
        /// wide as its widest child, and totalWidth grows by each finished column plus Gap.x. The
        /// wrap test runs after placing, so with MaxPerLine 0, layout height 100, Gap.y 10 and
        /// children 40 tall, the third child ends at 140 and stays in the first column. With a
        /// layout height of 0, every child gets its own column.
        /// </summary>
        private void DoVerticalFlowRepositon()
        {
            int elementsInLine = 0;
            float currentHorizontalSize = 0;
            float currentVerticalSize = 0;

            float totalWidth = 0;
            float totalHeight = 0;

            foreach (var widget in GetChildren())
            {
                currentHorizontalSize = Mathf.Max(widget.localSize.x, currentHorizontalSize);

                var widgetPivot = NGUIMath.GetPivotOffset(widget.pivot);
                // Left edge at totalWidth, the sum of earlier columns and their gaps; top edge at
                // -currentVerticalSize.
                SetPosition(widget,
                            (widget.localSize.x * widgetPivot.x) + totalWidth,
                            (widget.localSize.y * widgetPivot.y) - currentVerticalSize - widget.localSize.y);

                currentVerticalSize += widget.localSize.y;

                // The last child closes the final column, and no trailing gap is added to either
                // total.
                if (EnumerationIndex == ChildrenCount - 1)
                {
                    totalWidth += currentHorizontalSize;
                    totalHeight = Mathf.Max(totalHeight, currentVerticalSize);
                    break;
                }

                var isLineFull = (MaxPerLine > 0 && ++elementsInLine >= MaxPerLine) 
                                 || (MaxPerLine == 0 && currentVerticalSize >= LayoutWidget.localSize.y);

                if (isLineFull)
                {
                    elementsInLine = 0;

                    totalHeight = Mathf.Max(totalHeight, currentVerticalSize);
                    totalWidth += currentHorizontalSize + Gap.x;
                    currentVerticalSize = 0;
                    currentHorizontalSize = 0;
                }
                else
                {
                    currentVerticalSize += Gap.y;
                }
            }

            if (LayoutWidget.leftAnchor.target == null || LayoutWidget.rightAnchor.target == null)
            {
                LayoutWidget.SetDimensions((int)totalWidth, LayoutWidget.height);
            }

            if (LayoutWidget.topAnchor.target == null || LayoutWidget.bottomAnchor.target == null)
            {
                LayoutWidget.SetDimensions(LayoutWidget.width, (int)totalHeight);
            }

            var layoutPivot = NGUIMath.GetPivotOffset(LayoutWidget.pivot);
            // There is no per-column alignment here; the whole block shifts by its total size
            // times the layout pivot, as in the horizontal pass.
            var dimensionsOffset = new Vector2(-totalWidth * layoutPivot.x, -totalHeight * layoutPivot.y);

            foreach (var widget in GetChildren())
            {
                var childPosition = widget.transform.localPosition;
                SetPosition(widget,
                            dimensionsOffset.x + childPosition.x,
                            dimensionsOffset.y + childPosition.y + totalHeight);
            }

            CallOnRepostion();
        }

        /// <summary>
        /// Every cell is as wide as the widest child and as tall as the tallest. The line length
        /// comes from MaxPerLine or from how many cells fit. It is raised to 1 because the later
        /// integer / and % by it would throw on 0.
        /// </summary>
        private void DoStaticReposition()
        {
            var elementSize = GetElementSize();
            var maxElementsInLine = MaxPerLine > 0 ? MaxPerLine : GetMaxElementsInLine(elementSize);
            
            if (maxElementsInLine <= 0)
            {
                maxElementsInLine = 1;
            }

            SetLayoutSize(elementSize, maxElementsInLine);
            SetChildrenPos(elementSize, maxElementsInLine);
        }

        /// <summary>
        /// Each size is cells times count plus one gap between each pair. The fill direction uses
        /// the first line's count, which is full unless there is only one line, and the other
        /// direction uses the number of lines. Example: Horizontal fill, 7 children, 3 per line,
        /// cell 50x30, gap 10 gives 3*50+2*10 = 170 by 3*30+2*10 = 110.
        /// </summary>
        private void SetLayoutSize(Vector2 elementSize, int maxElementsInLine)
        {
            float horizontalFillSize;
            float verticalFillSize;
            int horizontalFillCount;
            int verticalFillCount;

            if (FillType == GridFillType.Horizontal)
            {
                horizontalFillCount = GetElementsInThisLine(maxElementsInLine, 0);
                verticalFillCount = GetElementsInDependentLine(maxElementsInLine);
                horizontalFillSize = horizontalFillCount * elementSize.x;
                // For one child or more, this ceiling equals the line count from
                // GetElementsInDependentLine; with no children it is 0.
                verticalFillSize = Mathf.CeilToInt((float) ChildrenCount / maxElementsInLine) * elementSize.y;
            }
            else
            {
                horizontalFillCount = GetElementsInDependentLine(maxElementsInLine);
                verticalFillCount = GetElementsInThisLine(maxElementsInLine, 0);
                horizontalFillSize = Mathf.CeilToInt((float) ChildrenCount / maxElementsInLine) * elementSize.x;
                verticalFillSize = verticalFillCount * elementSize.y;
            }

            // With no children the first-line count is 0, and the clamp keeps its gap count at 0,
            // so an empty layout gets size 0 by 0.
            var hCount = Mathf.Clamp(horizontalFillCount - 1, 0, int.MaxValue);
            var vCount = Mathf.Clamp(verticalFillCount - 1, 0, int.MaxValue);

            horizontalFillSize += hCount * Gap.x;
            verticalFillSize += vCount * Gap.y;

            if (LayoutWidget.leftAnchor.target == null || LayoutWidget.rightAnchor.target == null)
            {
                LayoutWidget.SetDimensions((int)horizontalFillSize, LayoutWidget.height);
            }

            if (LayoutWidget.topAnchor.target == null || LayoutWidget.bottomAnchor.target == null)
            {
                LayoutWidget.SetDimensions(LayoutWidget.width, (int)verticalFillSize);
            }
        }

        private void SetChildrenPos(Vector2 elementSize, int maxElementsInLine)
        {
            foreach (var widget in GetChildren())
            {
                SetGridPos(widget, elementSize, maxElementsInLine);
            }
        }

        /// <summary>
        /// Finds the child's column and row from its index: index % line length along the fill
        /// direction, index / line length across it. Then it works out the bottom-left corner of
        /// its cell for the layout's pivot. Along the fill direction the count is the child's own
        /// line, so a shorter last line is centered or right/bottom aligned by its own length.
        /// </summary>
        private void SetGridPos(UIWidget widget, Vector2 elementSize, int maxElementsInLine)
        {
            // Horizontal fill with 3 per line: child 4 is column 1, row 1.
            var widgetHorizontalIndex = FillType == GridFillType.Horizontal ? EnumerationIndex % maxElementsInLine : EnumerationIndex / maxElementsInLine;
            var widgetVerticalIndex = FillType == GridFillType.Vertical ? EnumerationIndex % maxElementsInLine : EnumerationIndex / maxElementsInLine;

            var position = Vector2.zero;

            var horizontalFillCount = FillType == GridFillType.Horizontal ? GetElementsInThisLine(maxElementsInLine, -1) : GetElementsInDependentLine(maxElementsInLine);
            var verticalFillCount = FillType == GridFillType.Vertical ? GetElementsInThisLine(maxElementsInLine, -1) : GetElementsInDependentLine(maxElementsInLine);

            switch (LayoutWidget.pivot)
            {
                case UIWidget.Pivot.TopLeft:
                case UIWidget.Pivot.Left:
                case UIWidget.Pivot.BottomLeft:
                    position.x = (elementSize.x + Gap.x) * widgetHorizontalIndex;
                    break;
                case UIWidget.Pivot.Top:
                case UIWidget.Pivot.Center:
                case UIWidget.Pivot.Bottom:
                    // Starts at minus half the occupied width, which is count cells and count-1
                    // gaps. With 3 cells of 40 and gap 10 the row spans -70 to 70, so column 0
                    // starts at -70.
                    var filledHorizontalSpace = -(horizontalFillCount * (elementSize.x + Gap.x) - Gap.x) / 2;
                    position.x = filledHorizontalSpace + ((elementSize.x + Gap.x) * (widgetHorizontalIndex));
                    break;
                case UIWidget.Pivot.TopRight:
                case UIWidget.Pivot.Right:
                case UIWidget.Pivot.BottomRight:
                    // With 3 cells of 40 and gap 10, column 0 starts at -150 and column 2 at -50,
                    // so the last cell ends at -10.
                    position.x = -(horizontalFillCount - widgetHorizontalIndex) * (elementSize.x + Gap.x);
                    break;
            }

            switch (LayoutWidget.pivot)
            {
                case UIWidget.Pivot.TopLeft:
                case UIWidget.Pivot.Top:
                case UIWidget.Pivot.TopRight:
                    // Row 0 spans -cell.y to 0, and each further row sits one cell plus Gap.y
                    // lower.
                    position.y = -(elementSize.y + Gap.y) * (widgetVerticalIndex + 1) + Gap.y;
                    break;
                case UIWidget.Pivot.Left:
                case UIWidget.Pivot.Center:
                case UIWidget.Pivot.Right:
                    // With 2 rows of 50 and gap 10 the block is 110 tall: row 0 spans 5 to 55 and
                    // row 1 spans -55 to -5.
                    var filledVertialSpace = ((verticalFillCount * (elementSize.y + Gap.y) - Gap.y) / 2);
                    position.y = filledVertialSpace - (elementSize.y + Gap.y) * (widgetVerticalIndex + 1) + Gap.y;
                    break;
                case UIWidget.Pivot.BottomLeft:
                case UIWidget.Pivot.Bottom:
                case UIWidget.Pivot.BottomRight:
                    // The last row sits on 0 and earlier rows stack above it.
                    position.y = (verticalFillCount - widgetVerticalIndex - 1)*(elementSize.y + Gap.y);
                    break;
            }

            // position is the cell's bottom-left corner; adding half a cell gives the cell's
            // center.
            var offset = position + elementSize/2;
            SetPosition(widget, offset.x, offset.y);
        }

        /// <summary>
        /// Number of children in the line holding index, or EnumerationIndex when index is
        /// negative. Every line but the last gets the full line length, and the last gets the
        /// remainder. With 7 children and 3 per line, index 6 gives 7 - 6 = 1; with no children it
        /// gives 0.
        /// </summary>
        private int GetElementsInThisLine(int maxElementsInLine, int index = -1)
        {
            if (index < 0)
            {
                index = EnumerationIndex; 
            }

            var lineIndex = index / maxElementsInLine;
            var lastLineIndex = (ChildrenCount - 1) / maxElementsInLine;

            if (lineIndex != lastLineIndex)
            {
                return maxElementsInLine;
            }

            return ChildrenCount - (lineIndex*maxElementsInLine);
        }

        /// <summary>
        /// Number of lines: 7 children at 3 per line give 6/3+1 = 3. With no children it still
        /// returns 1, since -1 / n truncates to 0.
        /// </summary>
        private int GetElementsInDependentLine(int maxElementsInLine)
        {
            return ((ChildrenCount - 1) / maxElementsInLine) + 1;
        }

        /// <summary>
        /// Largest width and largest height are taken separately, so they may come from different
        /// children. Returns Vector2.zero when there are no children.
        /// </summary>
        private Vector2 GetElementSize()
        {
            var max = Vector2.zero;
            var childeContainers = GetChildren();
            foreach (var child in childeContainers)
            {
                if (child.width > max.x)
                {
                    max.x = child.width;
                }

                if (child.height > max.y)
                {
                    max.y = child.height;
                }
            }
            return max;
        }

        /// <summary>
        /// How many cells fit along the fill direction, counting one gap fewer than cells. Width
        /// 300, cell 90 and gap 15 give floor(315/105) = 3. A zero cell size returns 0 instead of
        /// dividing, and DoStaticReposition raises that to 1.
        /// </summary>
        private int GetMaxElementsInLine(Vector2 elementSize)
        {
            if (FillType == GridFillType.Horizontal)
            {
                return Mathf.Approximately(elementSize.x, 0f)
                           ? 0
                           : Mathf.FloorToInt((LayoutWidget.width + Gap.x)/(elementSize.x + Gap.x));
            }

            return Mathf.Approximately(elementSize.y, 0f)
                       ? 0
                       : Mathf.FloorToInt((LayoutWidget.height + Gap.y)/(elementSize.y + Gap.y));
        }

        /// <summary>
        /// Returns the value of the first entry whose key is at or after id, so each child gets the
        /// width of the row that ends at or after it. Entries go in by rising index within one
        /// pass. With rows ending at 2 and 5 of widths 150 and 90, id 4 gives 90. Returns 0 when
        /// nothing is stored.
        /// </summary>
        private float GetRowWidth(int id)
        {
            if (_repositionDict == null || _repositionDict.Count == 0)
            {
                return 0;
            }

            foreach (var item in _repositionDict)
            {
                if (id <= item.Key)
                {
                    return item.Value;
                }
            }

            return 0;
        }

        #region GridFillType enum

        public enum GridFillType
        {
            Vertical,
            Horizontal
        }

        #endregion
    }
}
