/*
 * Keeps a widget's top and bottom anchor offsets proportional to the camera zoom, then re-clamps
 * the draggable camera inside the resized bounds. The zoom starts from the camera's orthographic
 * size in Start and is updated whenever a ZoomCamera reports a change.
 */
using System;
using Assets.Views.Base.Common.Cameras;
using Assets.Views.Common.UI;
using Assets.Views.TDR;
using UnityEngine;

namespace Assets.Views.Base.Controls.MainScene.Sector
{
    public class SectorCameraDynamicConstrain : MonoBehaviour
    {
        public UIWidget TargetWidget;
        public UIDraggableCamera TargetCamera;

        public int TopConstrain = 300;
        public int BottomConstrain = -300;

        private float _prevCameraZoom = 1f;

        protected void Start()
        {
            if (TargetCamera != null)
            {
                _prevCameraZoom = TargetCamera.GetComponent<Camera>().orthographicSize;
                UpdateWidgetAnchors(_prevCameraZoom);
            }

        }
        protected void OnCameraZoomed(ZoomCamera targetZoom)
        {
            // Changes smaller than 0.0001 are ignored, so float noise causes no anchor update.
            if (targetZoom == null || Math.Abs(_prevCameraZoom - targetZoom.Zoom) < 0.0001f) return;
            _prevCameraZoom = targetZoom.Zoom;
            UpdateWidgetAnchors(targetZoom.Zoom);
        }

        protected void UpdateWidgetAnchors(float scale)
        {
            if (TargetWidget == null) return;

            // Example: scale 1.5 turns 300 and -300 into 450 and -450. The int cast drops any
            // fraction toward zero.
            TargetWidget.bottomAnchor.absolute = (int)(BottomConstrain * scale);
            TargetWidget.topAnchor.absolute = (int)(TopConstrain * scale);

            if (TargetCamera != null)
                TargetCamera.ConstrainToBounds(true);
        }
    }
}
