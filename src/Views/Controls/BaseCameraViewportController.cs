using UnityEngine;

namespace Assets.Views.Controls
{
    /// <summary>
    /// Base of the components that move the camera of their object or slide its viewport; the
    /// camera is found when the object wakes.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public abstract class BaseCameraViewportController : MonoBehaviour
    {
        protected Camera CurrentCamera { get; private set; }

        /// <summary>
        /// The camera's local position on the plane; setting it keeps the depth.
        /// </summary>
        protected Vector2 CameraPosition
        {
            get { return CurrentCamera.transform.localPosition; }
            set { CurrentCamera.transform.localPosition = new Vector3(value.x, value.y, CurrentCamera.transform.localPosition.z); }
        }

        protected void Awake()
        {
            Initialize();
        }

        protected virtual void Initialize()
        {
            CurrentCamera = GetComponent<Camera>();
        }

        /// <summary>
        /// Moves the viewport's corner, in screen fractions, keeping its size.
        /// </summary>
        protected void ChangeViewportRect(float x, float y)
        {
            var rect = CurrentCamera.rect;
            rect.x = x;
            rect.y = y;
            CurrentCamera.rect = rect;
        }
    }
}
