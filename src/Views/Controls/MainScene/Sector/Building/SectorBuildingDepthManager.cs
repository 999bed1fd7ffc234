/*
 * Computes NGUI widget depths for sector buildings from their Y position, so that buildings with a
 * smaller Y get larger depths, and writes depths onto widgets.
 */
using Assets.ViewModel.Base.Controls.MainScene.Sector;
using UnityEngine;

namespace Assets.Views.Controls.MainScene.Sector.Building
{
    public static class SectorBuildingDepthManager
    {
        private const int DepthShift = 1;
        public static int GetDepth(SectorBuildingPos pos, Vector2 sectorSize)
        {
            // Example: a sector height of 1000 and a building Y of 250 give (int)750 + 1 = 751;
            // the cast truncates toward zero.
            return (int)(sectorSize.y - pos.Y) + DepthShift;
        }

        public static int GetDepth(float posY, Vector2 sectorSize)
        {
            return (int)(sectorSize.y - posY) + DepthShift;
        }

        public static void SetChildrenDepth(Transform target, int depth, int delta)
        {
            // A target with no children is left untouched, including any widget on the target
            // itself.
            if (target.childCount <= 0)
                return;
            // Depths are assigned consecutively from depth + delta, in the order
            // GetComponentsInChildren returns them, with inactive widgets included.
            var widgets = target.GetComponentsInChildren<UIWidget>(true);
            var innerCounter = 0;
            foreach (var widget in widgets)
            {
                widget.depth = depth + delta + innerCounter;
                innerCounter++;
            }
        }

        public static void SetDepthToWidget(UIWidget w, int value)
        {
            if (w != null)
            {
                w.depth = value;
            }
        }
    }
}
