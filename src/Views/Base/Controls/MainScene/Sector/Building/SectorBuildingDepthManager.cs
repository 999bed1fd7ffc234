/*
 * Assigns NGUI depths and matching z positions to sector objects. GetDepthRelativeToSector turns
 * an item's distance below the sector's top edge into a depth. The two SetSectorObjectDepth
 * overloads apply a depth to a widget or panel, set its z from the depth and an optional offset,
 * and can pass depth + 1 down to every descendant.
 */
using UnityEngine;

namespace Assets.Views.Base.Controls.MainScene.Sector.Building
{
    public static class SectorBuildingDepthManager
    {
        private const int DepthShift = 1;

        public static int GetDepthRelativeToSector(UIWidget sectorWidget, Transform item)
        {
            var localPositionItem = sectorWidget.transform.InverseTransformPoint(item.position);
            // localCorners[1] is the top-left corner in NGUI, so lower items get larger depths.
            // With the top at 300 and the item at 120 the result is 181, and an item 0.5 below the
            // top truncates to 0 and gets 1.
            var offsetRelativeToSector = sectorWidget.localCorners[1].y - localPositionItem.y;
            return (int) offsetRelativeToSector + DepthShift;
        }

        public static void SetSectorObjectDepth(GameObject target, int depth, float zFactor, bool includeChildren = false, bool changeZ = true, int zOffset = 0)
        {
            if (target == null)
            {
                Debug.LogError("SetSectorObjectDepth: target == null");
                return;
            }

            var widget = target.GetComponent<UIWidget>();

            if (widget != null)
            {
                widget.depth = depth;
            }

            SetTargetPosition(target, depth, zFactor, changeZ, zOffset);

            ProcessChildren(target, depth, zFactor, includeChildren);
        }

        public static void SetSectorObjectDepth(UIPanel panel, int depth, float zFactor, bool includeChildren = false, bool changeZ = true, int zOffset = 0)
        {
            if (panel == null)
            {
                Debug.LogError("SetSectorObjectDepth: panel == null");
                return;
            }

            panel.depth = depth;
            var target = panel.gameObject;
            if (target == null)
            {
                Debug.LogError("SetSectorObjectDepth: target == null");
                return;
            }

            SetTargetPosition(target, depth, zFactor, changeZ, zOffset);

            ProcessChildren(target, depth, zFactor, includeChildren);
        }

        private static void SetTargetPosition(GameObject target, int depth, float zFactor, bool changeZ, int zOffset)
        {
            if (!changeZ && zOffset == 0)
            {
                return;
            }

            // Z is rebuilt from zero, so any earlier z is dropped; with depth 181, zFactor -0.01
            // and zOffset 2 the new z is -1.83.
            var position = new Vector3(target.transform.localPosition.x, target.transform.localPosition.y, 0);
            if (changeZ)
            {
                position.z += depth*zFactor;
            }

            if (zOffset != 0)
            {
                position.z += zOffset*zFactor;
            }

            target.transform.localPosition = position;
        }

        private static void ProcessChildren(GameObject target, int depth, float zFactor, bool includeChildren)
        {
            if (!includeChildren)
            {
                return;
            }

            for (var i = 0; i < target.transform.childCount; i++)
            {
                var child = target.transform.GetChild(i);

                // Descendants only get a widget depth one above their parent's; passing changeZ
                // false and an offset of 0 leaves their positions untouched.
                SetSectorObjectDepth(child.gameObject, depth + 1, zFactor, true, false, 0);
            }
        }
    }
}
