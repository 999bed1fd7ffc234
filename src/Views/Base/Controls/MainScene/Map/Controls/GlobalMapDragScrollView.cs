/*
 * Keeps the global map drag camera inside a square limit. While enabled it listens for the
 * camera's drag-finished event. The handler derives the limit from MaxMapPosition and the map
 * state. If either axis of the camera's local position is beyond that limit, it tweens the camera
 * back to the clamped point.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Controls.MainScene.Map;
using Assets.Views.Common.Buttons;
using UnityEngine;

namespace Assets.Views.Base.Controls.MainScene.Map.Controls
{
    public class GlobalMapDragScrollView : DragHandler
    {
        public int MaxMapPosition = 100000;

        protected void OnEnable()
        {
            // Adding the handler here and removing it in OnDisable keeps at most one subscription
            // across toggles; without a DragCamera nothing is wired.
            if (DragCamera)
            {
                DragCamera.OnCameraDragFinished += CameraDragFinished;
            }
        }

        protected void OnDisable()
        {
            if (DragCamera)
            {
                DragCamera.OnCameraDragFinished -= CameraDragFinished;
            }
        }

        public void CameraDragFinished()
        {
            int mapScale;
            int mapLength;
            // The limit per axis is MaxMapPosition times 300, or times 10 on the towers map.
            // With the default that is 30,000,000 or 1,000,000.
            if (AppViewModel.SceneManager.MapSceneContext.GlobalMap.GlobalMapState != GlobalMapContext.GlobalMapStates.Towers)
            {
                mapScale = 300;
            }
            else
            {
                mapScale = 10;
            }

            mapLength = MaxMapPosition * mapScale;


            // check for dragging out of limits
            var curPosition = DragCamera.transform.localPosition;
            if (Mathf.Abs(curPosition.x) > mapLength ||
                Mathf.Abs(curPosition.y) > mapLength) // drag out of max draggin distance
            {
                ConstrainToMaxPos(mapLength, curPosition);
            }
        }

        public void ConstrainToMaxPos(float maxPosition, Vector3 curPosition)
        {
            if (!DragCamera)
            {
                return;
            }
            // Each axis keeps its sign and has its magnitude clamped, and z is untouched. With
            // limit 1,000,000, (-1,200,000, 500) becomes (-1,000,000, 500).
            var signX = Mathf.Sign(curPosition.x);
            var signY = Mathf.Sign(curPosition.y);
            var newTargetPosition = new Vector3(Mathf.Min(Mathf.Abs(curPosition.x), maxPosition)*signX,
                Mathf.Min(Mathf.Abs(curPosition.y), maxPosition)*signY,
                curPosition.z
                                                );
            // The camera is moved through its tweener rather than set directly.
            DragCamera.MoveCameraWithTweener(newTargetPosition, null);
        }

    }
}
