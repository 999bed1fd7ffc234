/*
 * Wraps the NGUI drag camera to lock drag axes, ignore dragging during multi-touch, and relay the
 * draggable camera's move events as its own events. It also tells FPSManager when momentum
 * scrolling starts and stops. MoveCameraWithTweener glides SectorCamera to a position with a
 * TweenPosition while the Move coroutine keeps it inside bounds. The shared _moving flag ends that
 * coroutine, and StopMoveCamera can clear it early.
 */
using System.Collections;
using Assets.Common.PerformanceProfiler;

namespace Assets.Views.Common.Cameras
{
    using System;
    using Binding.Commands;
    using UnityEngine;

    [AddComponentMenu("Braredex/View/Controls/Drag Camera")]
    public class DragCamera : UIDragCamera
    {
        public event Action OnCameraMovedWithMomentum;

        public event Action OnCameraDrag;

        public event Action OnCameraMoveFinished;

        public event Action OnCameraDragFinished;

        public event Action OnCameraPressed;

        public delegate void OnCameraPress(bool isPressed);

        private const float MinMovingTime = 0.1f;

        public bool EnableX = true;

        public bool EnableY = true;

        public TweenPosition CameraTweener;

        public Camera SectorCamera;

        /// <summary>
        /// Set once two or more touches are seen; while it is set, drags and presses are not passed
        /// to the base class.
        /// </summary>
        private bool _multiTouchEnabled;

        private bool _moving = false;

        protected void OnEnable()
        {
            if (!draggableCamera)
            {
                return;
            }
            draggableCamera.onMoveFinished += OnMoveFinished;
            draggableCamera.onDragFinished += OnDragFinished;
            draggableCamera.onMovedWithMomentum += OnMovedWithMomentum;
        }

        protected void OnDisable()
        {
            if (!draggableCamera)
            {
                return;
            }
            draggableCamera.onMoveFinished -= OnMoveFinished;
            draggableCamera.onDragFinished -= OnDragFinished;
            draggableCamera.onMovedWithMomentum -= OnMovedWithMomentum;
        }

        /// <summary>
        /// Drag and Press let other scripts feed input through the same filtering as NGUI's own
        /// messages.
        /// </summary>
        public void Drag(Vector2 delta)
        {
            OnDrag(delta);
        }

        public void Press(bool isPressed)
        {
            OnPress(isPressed);
        }

        protected override void OnDrag(Vector2 delta)
        {
            // A disabled axis is zeroed, but the drag still raises OnCameraDrag even if both axes
            // end up zero.
            if (!EnableX)
            {
                delta.x = 0;
            }
            if (!EnableY)
            {
                delta.y = 0;
            }

            if (_multiTouchEnabled)
            {
                return;
            }
            if (OnCameraDrag != null)
            {
                OnCameraDrag();
            }
            base.OnDrag(delta);
        }

        protected void OnMoveFinished()
        {
            if (OnCameraMoveFinished != null)
            {
                OnCameraMoveFinished();
            }

            // The hash code keys this camera's entry and pairs with the add in
            // OnMovedWithMomentum.
            FPSManager.RemoveScrollAccelerationEvent(this.GetHashCode());
        }

        protected void OnDragFinished()
        {
            if (OnCameraDragFinished != null)
            {
                OnCameraDragFinished();
            }

            FPSManager.RemoveScrollAccelerationEvent(this.GetHashCode());
        }

        protected void OnMovedWithMomentum()
        {
            if (OnCameraMovedWithMomentum != null)
            {
                OnCameraMovedWithMomentum();
            }

            FPSManager.AddScrollAccelerationEvent(this.GetHashCode());
        }

        protected override void OnPress(bool isPressed)
        {
            // Runs first so the multi-touch flag reflects the current touch count before the
            // checks below.
            ReenableMultiTouch(isPressed);

            if (OnCameraPressed != null && isPressed)
            {
                OnCameraPressed();
            }
            if (_multiTouchEnabled)
            {
                return;
            }
            base.OnPress(isPressed);
        }

        /// <summary>
        /// One touch while pressed clears the flag, two or more touches set it, and a release with
        /// no touches clears it. For example, lifting one of two fingers leaves one touch with
        /// pressed false, which matches no branch, so the flag stays set until the last finger
        /// lifts or a new single press comes.
        /// </summary>
        private void ReenableMultiTouch(bool pressed)
        {
            if (Input.touchCount == 1 && pressed)
            {
                _multiTouchEnabled = false;
            }
            else if (Input.touchCount >= 2)
            {
                _multiTouchEnabled = true;
            }
            else if (!pressed && Input.touchCount == 0)
            {
                _multiTouchEnabled = false;
            }
        }

        public void MoveCameraWithTweener(Vector3 position, System.Action callback)
        {
            if (SectorCamera == null || CameraTweener == null)
            {
                return;
            }

            _moving = true;
            Vector3 currentPosition = SectorCamera.transform.localPosition;
            // Distance uses only x and y, and the duration is its log base 1500, so 1500 units
            // take 1 second and 150 units about 0.69 seconds.
            var distance = Math.Sqrt(Math.Pow((position.x - currentPosition.x), 2) + Math.Pow((position.y - currentPosition.y), 2));
            var time = (float)Math.Log(distance, 1500);
            
            // Moves shorter than about 2.08 units, including zero distance where the log is
            // negative infinity, fall back to 0.1 seconds.
            if (time < MinMovingTime)
            {
                time = MinMovingTime;
            }

            StartCoroutine(Move());

            TweenPosition.Begin(SectorCamera.gameObject, time, position, CameraTweener.animationCurve).SetOnFinished(() =>
            {
                // Clearing _moving lets Move leave its loop on the next frame.
                _moving = false;
                draggableCamera.ConstrainToBounds(true);

                if (callback != null)
                {
                    callback();
                } ;
            });
        }

        /// <summary>
        /// While _moving is set, it reclamps on each frame the position has changed and calls
        /// StopDragByConstrain when ConstrainToBounds returns true. After the loop it stops the
        /// drag, clamps once more and raises OnMoveFinished.
        /// </summary>
        private IEnumerator Move()
        {
            Vector3 startPos = SectorCamera.transform.localPosition;

            while (_moving)
            {
                if (SectorCamera.transform.localPosition != startPos)
                {
                    startPos = SectorCamera.transform.localPosition;

                    if (draggableCamera.ConstrainToBounds(true))
                    {
                        draggableCamera.StopDragByConstrain();
                    }
                }
                yield return null;
            }

            draggableCamera.StopDragByConstrain();
            draggableCamera.ConstrainToBounds(true);
            OnMoveFinished();
        }

        public void StopMoveCamera()
        {
            if (_moving && CameraTweener != null)
            {
                CameraTweener.Stop();
                _moving = false;
                OnMoveFinished();
            }
            else
            {
                draggableCamera.StopDragByConstrain();//смещаем границы после того как разместились
                // Outside a tween, OnMoveFinished is raised here only when the draggable camera's
                // object is inactive.
                if (!draggableCamera.gameObject.activeInHierarchy || !draggableCamera.gameObject.activeSelf)                   
                    OnMoveFinished();
            }
        }

    }
}
