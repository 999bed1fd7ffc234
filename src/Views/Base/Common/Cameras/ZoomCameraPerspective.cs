/*
 * Perspective zoom in which Zoom divides the starting field of view, so a higher Zoom narrows the
 * view. The drag component's scale shrinks by the same factor. OnAwaken applies a small step above
 * the 0.001 threshold, so the clamp and the derived camera values take effect at start.
 */
using System;
using UnityEngine;

namespace Assets.Views.Base.Common.Cameras
{
    public class ZoomCameraPerspective : ZoomCamera
    {
        protected override void OnAwaken()
        {
            PerformZoomChange(null, 0.008f);
        }

        public override void ZoomTo(Vector2? target, float newZoom)
        {
            // The wheel delta is added here, so it is the step from Zoom up to newZoom.
            PerformZoomChange(target, newZoom - Zoom);
        }

        public override void PerformZoomChange(Vector2? target, float wheelValue)
        {
            var realNewZoomConst = Zoom + wheelValue;
            if (Math.Abs(Zoom - realNewZoomConst) < 0.001) return;

            Zoom = Mathf.Clamp(realNewZoomConst, MinZoom, MaxZoom);
            // Example: a starting field of view of 60 with Zoom 2 gives 30.
            NguiCamera.fieldOfView = InitialFieldOfView/Zoom;
            if(ChangeScale) transform.localScale = new Vector3(Zoom, Zoom, 1.0f);
            if(DragToUpdate!=null)
            {
                // Example: an InitialScale of (1,1) at Zoom 2 becomes (0.5,0.5).
                DragToUpdate.scale = InitialScale / Zoom;
            }
        }
    }
}
