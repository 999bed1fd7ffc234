/*
 * Resizes its own widget to the bounding box of its children. It unions each child's bottom-left
 * and top-right local corners shifted by the child's local position, then sets width, height or
 * both to the box size plus Offsets, as ElasticWay selects. Children are not moved.
 */
using UnityEngine;

namespace Assets.Views.Common.Layouts
{
    public class ElasticParent : BaseLayout
    {
        public enum Way
        {
            Vertical,
            Horizontal,
            Both
        }
        public Way ElasticWay = Way.Both;
        public Vector2 Offsets;
        /// <summary>
        /// Reused across calls: index 0 holds the minimum corner and index 1 the maximum.
        /// </summary>
        private readonly Vector3[] _corners = new Vector3[2];
  
        protected override void RepositionChildren()
        {
            bool firstCorner = true;

            foreach (var w in GetChildren())
            {
                // In NGUI, localCorners index 0 is bottom-left and index 2 is top-right.
                var childCorners = w.localCorners;
                var childLocalPos = w.cachedTransform.localPosition;

                // The first enabled child seeds the box. With no children, the box keeps its
                // previous values, which are zero on the first run.
                if (firstCorner)
                {
                    _corners[0] = childCorners[0] + childLocalPos;
                    _corners[1] = childCorners[2] + childLocalPos;
                    firstCorner = false;
                }
                else
                {
                    var child0 = childCorners[0] + childLocalPos;
                    var child1 = childCorners[2] + childLocalPos;

                    _corners[0].x = Mathf.Min(child0.x, _corners[0].x);
                    _corners[0].y = Mathf.Min(child0.y, _corners[0].y);

                    _corners[1].x = Mathf.Max(child1.x, _corners[1].x);
                    _corners[1].y = Mathf.Max(child1.y, _corners[1].y);
                }
            }

            // Example: children spanning x -50..50 and y -20..30 give (100,50); with Offsets
            // (10,0), the width becomes 110 and the height 50.
            var diag = _corners[1] - _corners[0];

            // FloorToInt drops fractions, so a 100.9 span sets 100.
            if (ElasticWay == Way.Horizontal || ElasticWay == Way.Both)
                LayoutWidget.width = Mathf.FloorToInt(diag.x + Offsets.x);

            if (ElasticWay == Way.Vertical || ElasticWay == Way.Both)
                LayoutWidget.height = Mathf.FloorToInt(diag.y + Offsets.y);

            CallOnRepostion();
        }
    }
}
