/*
 * Gives each item that a collection binding initializes its own DragCamera. The item copies the
 * tweener, axis flags and camera references from the DragCamera assigned here, so every item drags
 * the same camera with the same settings. The handler is hooked on enable.
 */
using UnityEngine;
using Assets.Views.Base.Common.Binding.Collections;
using Assets.Views.Common.Cameras;

namespace Assets.Views.Controls
{
    public class DragCameraCollectionSetter : MonoBehaviour
    {
	    public CollectionSourceBinding CollectionSourceBinding;
        public DragCamera DragCamera;
        protected void OnEnable()
        {
            if (CollectionSourceBinding)
            {
                CollectionSourceBinding.OnInitItem += AddScript;
            }
        }

        void AddScript(GameObject obj)
        {
            // An item that already has a DragCamera keeps it, so initializing it twice adds no
            // second one.
            if (obj.GetComponent<DragCamera>())
            {
                return;
            }

            var dragCamera = obj.AddComponent<DragCamera>();
            dragCamera.CameraTweener = DragCamera.CameraTweener;
            dragCamera.EnableX = DragCamera.EnableX;
            dragCamera.EnableY = DragCamera.EnableY;
            dragCamera.draggableCamera = DragCamera.draggableCamera;
            dragCamera.SectorCamera = DragCamera.SectorCamera;
        }
    }
}
