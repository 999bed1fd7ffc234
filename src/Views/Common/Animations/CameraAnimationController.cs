using System;
using System.Collections;
using Assets.Views.Controls;
using UnityEngine;

namespace Assets.Views.Common.Animations
{
    public class CameraAnimationController : BaseCameraViewportController
    {
        public enum MoveDirections
        {
            Up,
            Down
        }

        public AnimationCurve Curve;

        private float _endValue;
        private Vector2 _startPosition;
        private Action _endAction;
        private Coroutine _moving;

        /// <summary>
        /// Restores the zoom and the position captured in Initialize.
        /// </summary>
        public void Reset()
        {
            CurrentCamera.orthographicSize = 1.0f;
            CameraPosition = _startPosition;
        }

        public void UpdatePosition()
        {
            CameraPosition = CurrentCamera.transform.position;
        }

        public void Move(MoveDirections direction, float time, Action endAction = null)
        {
            _endAction = endAction;
            _moving = StartCoroutine(Moving(direction, time));
        }

        public void ForceStop()
        {
            _endAction = null;
            if (_moving != null)
                StopCoroutine(_moving);
            ChangeViewportRect(0.0f, _endValue);
            CurrentCamera.orthographicSize = 1.0f;
        }

        protected override void Initialize()
        {
            base.Initialize();

            _startPosition = CameraPosition;

            if (Curve == null)
                Debug.LogError("AnimationCurve not found");
        }

        /// <summary>
        /// Slides the viewport by one full height using Curve to shape the motion; time is the
        /// duration in seconds, so each frame advances y by deltaTime/time (0.5 s at 60 fps is
        /// about 0.033 per frame).
        /// </summary>
        private IEnumerator Moving(MoveDirections direction, float time)
        {
            CurrentCamera.orthographicSize = 1.0f;
            // Down ends with the viewport one height below (-1); Up ends back at rest (0).
            _endValue = direction == MoveDirections.Down ? -1.0f : 0.0f;

            var y = direction == MoveDirections.Down ? 0.0f : -1.0f;
            var displacement = direction == MoveDirections.Down ? -1 : 1;

            ChangeViewportRect(0.0f, y);
            // Waits two frames after placing the viewport at its start before it starts moving.
            yield return null;
            yield return null;

            while (true)
            {
                if (direction == MoveDirections.Up)
                {
                    if (CurrentCamera.rect.y >= _endValue)
                        break;
                }
                else if (CurrentCamera.rect.y <= _endValue)
                    break;

                // y runs as linear progress and Curve maps it to the actual offset, so the curve
                // must cover the 0 to -1 range.
                y += displacement * Time.deltaTime / time;
                ChangeViewportRect(0.0f, Curve.Evaluate(y));
                yield return null;
            }

            // The end action runs before the viewport snaps to its exact end value.
            if (_endAction != null)
                _endAction();

            ChangeViewportRect(0.0f, _endValue);
            CurrentCamera.orthographicSize = 1.0f;
        }
    }
}
