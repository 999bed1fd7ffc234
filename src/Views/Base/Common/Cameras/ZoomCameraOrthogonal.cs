/*
 * Orthographic zoom in which Zoom is the camera's orthographicSize. OnAwaken copies the current
 * size into Zoom. PerformZoomChange subtracts the delta, clamps the result, and writes it back to
 * the size and, if ChangeScale is set, to the scale. When a target is given, the camera first
 * moves part of the way toward it.
 */
using System;
using UnityEngine;

namespace Assets.Views.Base.Common.Cameras
{
    public class ZoomCameraOrthogonal : ZoomCamera
    {
        [SerializeField]
        private float _moveToTargetSpeed = 1.0f;

        protected override void OnAwaken()
        {
            Zoom = NguiCamera.orthographicSize;
        }

        public override void PerformZoomChange(Vector2? target, float wheelValue)
        {
            var realNewZoomConst = Zoom - wheelValue;
            // Skips deltas smaller than 0.001. The check uses the unclamped value, so a change
            // that is pushed against a limit still runs.
            if (Math.Abs(Zoom - realNewZoomConst) < 0.001) return;

            if (target != null)
            {
                //Move camera to target
                var k = 1.0f/NguiCamera.orthographicSize*wheelValue;
                transform.localPosition += (Vector3)(target.Value - (Vector2)transform.localPosition)*k*_moveToTargetSpeed;
            }

            //Zoom
            Zoom = Mathf.Clamp(realNewZoomConst, MinZoom, MaxZoom);           
            NguiCamera.orthographicSize = Zoom;
            if(ChangeScale) transform.localScale = new Vector3(Zoom, Zoom, 1.0f);
            // Re-applies the drag bounds, because the visible area has just changed size.
            if (DragToUpdate != null) DragToUpdate.ConstrainToBounds(true);
        }
    }
}
