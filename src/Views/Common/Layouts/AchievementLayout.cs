/*
 * Arranges child widgets in horizontally centred rows that run downward. Full rows of MaxPerLine
 * (at least 3) come first, then each later row is one shorter; for example, 6 children with
 * MaxPerLine 3 give rows of 3, 2 and 1. Cell size comes from the first child. The layout widget is
 * resized to fit on any axis that is not anchored, then the scroll view is reset and OnRepostion
 * is raised.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Views.Common.Layouts
{
    public class AchievementLayout : BaseLayout
    {
        public int MaxPerLine;
        public UIScrollView ScrollView;

        private int _maxPerLine;
        private int _initPerLine;

        protected void Awake()
        {
            // The row-count arithmetic below assumes at least 3 per line.
            if (MaxPerLine < 3)
            {
                MaxPerLine = 3;
            }

            _maxPerLine = MaxPerLine;
            _initPerLine = MaxPerLine;
        }

        protected override void RepositionChildren()
        {
            var list = GetChildren().ToList();

            if (list.Count == 0) return;

            var maxShift = 0;           

            List<int> groupsByPerLine = new List<int>();

            var com = 0;
            var perLine = 1;

            // com = 1+2+...+(max-1); for max 3, com is 3.
            do
            {
                com += perLine; //common item count
                perLine++;
            }
            while (perLine < _maxPerLine);

            // Example: 10 children with max 3 gives (10-3)/3 = 2, and the remainder 1 raises it to
            // 3 full rows.
            int lines = (list.Count - com)/_maxPerLine;

            if (lines == 1 && lines*_maxPerLine > com)
            {
                lines = 0;
            }
            else
                if ((list.Count - com)%_maxPerLine != 0)
                {
                    lines++;
                }

            // Emits full rows while lines is above 0, then one fewer per row. The last row is cut
            // to the children left over. Example: 10 children with max 3 give 3,3,3 and then 2-1 =
            // 1.
            while (_maxPerLine >= 1)
            {
                maxShift += _maxPerLine;

                if (maxShift > list.Count)
                {
                    groupsByPerLine.Add(_maxPerLine++ - (maxShift - list.Count));
                    break;
                }
                
                groupsByPerLine.Add(_maxPerLine);

                if (maxShift == list.Count)
                    break;
           
                lines--;

                if (lines <= 0) _maxPerLine--;
            }
            // Restores the width changed by the loop, so the container fits the widest row.
            _maxPerLine = _initPerLine;

            //Set Container Width and Height to fit content
            var cellWidth = list[0].width;
            var cellHeight = list[0].height;

            var width = _maxPerLine*cellWidth + Gap.x*(_maxPerLine - 1);
            // Every row adds one Gap.y, including the last.
            var height = groupsByPerLine.Count*cellHeight + Gap.y*groupsByPerLine.Count;

            // Sets a dimension only when that axis is not anchored on both sides, so anchors keep
            // control otherwise.
            if(LayoutWidget.leftAnchor.target == null || LayoutWidget.rightAnchor.target == null) 
                LayoutWidget.SetDimensions((int)width, LayoutWidget.height);

            if (LayoutWidget.topAnchor.target == null || LayoutWidget.bottomAnchor.target == null) 
                LayoutWidget.SetDimensions(LayoutWidget.width, (int)height);

            float posY = 0f;
            bool first = true;
            int offset = 0;

            //Set Children Position
            foreach (var maxPerLine in groupsByPerLine)
            {
                width = cellWidth*maxPerLine + (maxPerLine - 1)*(int)Gap.x;
                
                // Centres each row on x = 0.
                float posX = -width*0.5f;
                // The first row starts one cell height plus gap below the origin, and rows step
                // downward.
                posY += cellHeight + (int)Gap.y;
                
                for(int i = 0; i < maxPerLine; i++)
                {
                    //Add horizonatal gap
                    if(!first) posX += (int)Gap.x;
                    first = false;

                    if (offset + i >= list.Count) break;

                    var current = list[offset + i];

                    // Shifts by the pivot so that each widget's edge, not its pivot point, lands
                    // at posX.
                    var pivotOffset = NGUIMath.GetPivotOffset(current.pivot);
                    SetPosition(current, current.localSize.x*pivotOffset.x + posX, current.localSize.y*pivotOffset.y - posY);

                    posX += current.localSize.x;
                }

                first = true;
                offset += maxPerLine;
            }
            _maxPerLine = _initPerLine;

            // Resets the scroll view so it matches the new content size.
            if (ScrollView != null) ScrollView.ResetPosition();

            CallOnRepostion();
        }
    }
}
