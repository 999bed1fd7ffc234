/*
 * Measures a draggable camera against a constraint widget in world space and positions it
 * vertically. The edge properties give the highest and lowest camera centres that keep the full
 * view inside the widget. MoveProportionally places the camera between them.
 */
using UnityEngine;

namespace Assets.Views.Controls
{
    public class CameraSlider : MonoBehaviour
    {
        public UIDraggableCamera DraggableCamera;
        public UIWidget ConstraintWidget;

        public float CameraHeight
        {
            get
            {
                // Both points lie on the viewport's right edge at the near clip plane; their
                // distance is the visible world height.
                Vector3 camBottomLeftCorner = DraggableCamera.GetComponent<Camera>().ViewportToWorldPoint(new Vector3(1, 0, DraggableCamera.GetComponent<Camera>().nearClipPlane));
                Vector3 camTopLeftCorner = DraggableCamera.GetComponent<Camera>().ViewportToWorldPoint(new Vector3(1, 1, DraggableCamera.GetComponent<Camera>().nearClipPlane));

                return (camTopLeftCorner - camBottomLeftCorner).magnitude;
            }
        }

        /// <summary>
        /// NGUI world corners run bottom-left, top-left, top-right, bottom-right, so index 1 is the
        /// top and index 0 is the bottom.
        /// </summary>
        public float ContainerTopY { get { return ConstraintWidget.worldCorners[1].y; } }
        public float ContainerBottomY { get { return ConstraintWidget.worldCorners[0].y; } }

        /// <summary>
        /// Half a view below the container top, so the top of the view meets the container top.
        /// </summary>
        public float TopEdgeY { get { return ContainerTopY - CameraHeight/2; } }
        public float BottomEdgeY { get { return ContainerBottomY + CameraHeight / 2; } }

        public Vector2 CameraPosition { get { return DraggableCamera.transform.position; } }
        public float ConstraintWorldHeight { get { return TopEdgeY - BottomEdgeY; } }

        /// <summary>
        /// A proportion of 0 puts the camera at the top edge and 1 at the bottom edge. With
        /// TopEdgeY 10, BottomEdgeY 2 and proportion 0.25, y = 10 - 8*0.25 = 8.
        /// </summary>
        public void MoveProportionally(float proportion)
        {
            if (!DraggableCamera || !ConstraintWidget)
            {
                return;
            }

            proportion = Mathf.Clamp01(proportion);

            var y = TopEdgeY - ConstraintWorldHeight*proportion;

            // The two-argument Vector3 constructor sets z to 0.
            DraggableCamera.transform.position = new Vector3(CameraPosition.x, y);
        }
    }
}
