using UnityEngine;

namespace Assets.Views.Base.Common.Modifiers
{
    /// <summary>
    /// Turns its object to face the same way as Camera every frame, so a flat picture on a tilted
    /// map stays upright to the viewer.
    /// </summary>
    public class CameraFacingBillboard : MonoBehaviour
    {
        public Camera Camera;

        protected void LateUpdate()
        {
            if (Camera != null)
            {
                transform.rotation = Camera.transform.rotation;
            }
        }
    }
}
