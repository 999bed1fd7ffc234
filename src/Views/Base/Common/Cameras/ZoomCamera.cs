/*
 * Base for camera zoom components. It holds the current Zoom and its limits, and leaves to
 * subclasses how a delta changes the camera. Awake caches the Camera, its starting field of view
 * and the drag component's scale before it calls OnAwaken, so subclasses can rely on those values
 * there. On each frame with exactly two touches, Update turns the change in pinch distance into a
 * delta for PerformZoomChange. ZoomTo applies a target zoom at once, ZoomCameraWithTweener hands
 * the start and end values to a tween, and ChangeEnableState switches the component (and with it
 * the pinch handling) on or off from a bound value.
 */
using System;
using System.Globalization;
using Assets.Views.Base.Common.Binding2.SynchBlock;
using UnityEngine;

namespace Assets.Views.Base.Common.Cameras
{
    [RequireComponent(typeof (Camera))]
    public abstract class ZoomCamera : MonoBehaviour
    {
        /// <summary>
        /// Optional. Awake reads its scale into InitialScale, and subclasses update or constrain it
        /// after each zoom change.
        /// </summary>
        public DraggableCamera DragToUpdate;
        public Assets.Views.Base.Controls.TweenZoom CameraTweener;

        /// <summary>
        /// Current zoom level. Subclasses clamp it to MinZoom..MaxZoom when they apply a change.
        /// </summary>
        public float Zoom = 1;
        public float MinZoom = 1;
        public float MaxZoom = 2;
        public float TouchZoomSens = .4f;
        public float MouseWheelSens = 0.5f;
        public bool ChangeScale = true;

        protected Camera NguiCamera { get; private set; }
        protected float InitialFieldOfView { get; private set; }
        protected Vector2 InitialScale { get; private set; }


        public virtual void ZoomTo(Vector2? target, float newZoom)
        {
            // Passes the difference as the wheel delta for a subclass that subtracts it; one that
            // adds it overrides this. The result is clamped to MinZoom..MaxZoom.
            PerformZoomChange(target, Zoom - newZoom);
        }

        /// <summary>
        /// Does nothing when no tweener is assigned. ResetToBeginning comes before PlayForward so
        /// that a tween that has already run restarts from the current Zoom.
        /// </summary>
        public void ZoomCameraWithTweener(Vector2? target, float newZoom)
        {
            if (!CameraTweener) return;

            CameraTweener.FromValue = Zoom;
            CameraTweener.ToValue = newZoom;
            CameraTweener.Target = target;
            CameraTweener.ResetToBeginning();
            CameraTweener.PlayForward();
        }

        void Awake()
        {
            NguiCamera = GetComponent<Camera>();
            // Throws when the object has no Camera, so every later member can use NguiCamera
            // without a null check.
            if (NguiCamera == null)
                throw new System.InvalidOperationException("Cannot init ScrollCamera: no Camera compomemt");

            InitialFieldOfView = NguiCamera.fieldOfView;
            // When there is no DragToUpdate, InitialScale stays at the zero vector.
            if (DragToUpdate != null) InitialScale = DragToUpdate.scale;
            // Runs last, once the cached camera values exist.
            OnAwaken();            
        }

        protected abstract void OnAwaken();

        void Update()
        {
            var count = Input.touchCount;

            // Only exactly two touches count as a pinch; one touch or three touches do nothing
            // here.
            if (count == 2)
            {
                var currTouch1 = Input.GetTouch(0);
                var currTouch2 = Input.GetTouch(1);

                var currVector = currTouch1.position - currTouch2.position;

                // Rebuilds last frame's finger positions by subtracting each touch's
                // deltaPosition.
                var prevVectror =
                    (currTouch1.position - currTouch1.deltaPosition) -
                    (currTouch2.position - currTouch2.deltaPosition);

                // Example: the pinch distance grows from 100 to 120 px over a 0.02 s frame, giving
                // 20*0.02 = 0.4; times TouchZoomSens 0.4 this is a delta of 0.16. The orthographic
                // subclass subtracts the delta and the perspective one adds it.
                var sensivity = (currVector.magnitude - prevVectror.magnitude) *Time.deltaTime; 
                
                PerformZoomChange(null, sensivity * TouchZoomSens);
            }
        }

        public void ChangeEnableState(object propValue, string comporeWith, CameraZoomDisableBindingSynchBlock.ComparatorType type)
        {
            switch (type)
            {
                case CameraZoomDisableBindingSynchBlock.ComparatorType.Boolean:
                    // Any value that is not a boxed bool disables the component. GetType is called
                    // on propValue, so it must not be null.
                    enabled = propValue.GetType() == typeof(bool) && (bool)propValue;
                    break;
                case CameraZoomDisableBindingSynchBlock.ComparatorType.Equal:
                    // Compares the value's ToString text with ordinal, case-sensitive equality.
                    enabled = string.Equals(propValue.ToString(), comporeWith);
                    break;
                case CameraZoomDisableBindingSynchBlock.ComparatorType.Greater:
                    // Numbers compare as numbers when both sides parse, else as ordinal strings.
                    enabled = CompareValue(propValue, comporeWith) > 0;
                    break;
                case CameraZoomDisableBindingSynchBlock.ComparatorType.Less:
                    enabled = CompareValue(propValue, comporeWith) < 0;
                    break;
                // Other comparator types leave enabled unchanged.
                default:
                    break;
            }
        }

        /// <summary>
        /// Example: "10" against "9" parses on both sides, so it returns 1, whereas an ordinal
        /// string compare would put "10" first. "abc" against "10" fails to parse and falls back to
        /// CompareOrdinal.
        /// </summary>
        internal static int CompareValue(object value, string compareWith)
        {
            double left, right;
            if (double.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Float,
                    CultureInfo.InvariantCulture, out left) &&
                double.TryParse(compareWith, NumberStyles.Float, CultureInfo.InvariantCulture, out right))
                return left.CompareTo(right);
            return string.CompareOrdinal(value.ToString(), compareWith);
        }

        /// <summary>
        /// Subclasses decide the sign of wheelValue, clamp Zoom, and apply it to the camera.
        /// </summary>
        public abstract void PerformZoomChange(Vector2? target, float wheelValue);
    }
}
