/*
 * Makes a sector background follow the camera with parallax and zoom-dependent scaling. Start
 * caches the camera's transform and ZoomCamera, the object's starting positions, and the movement
 * range derived from the sector size and the camera's orthographic size, then places the object
 * once. In each frame where the camera's position has changed, the scale is recomputed from the
 * zoom and the object is moved through ParallaxHelper.MoveObject. ParallaxHelper.Tilt adjusts the
 * world position on every frame.
 */
using UnityEngine;
using Assets.Views.Base.Common.Cameras;

namespace Assets.Views.Base.Controls.MainScene.Sector {
    public class SectorBackgroundParallax : MonoBehaviour {
        public float MaxScale = 2f;
        public Vector2 SideOffset = new Vector2(3f, 3f);
        public Vector2 maxXAndY;
        public Vector2 minXAndY;
        public Camera Target;
        public Vector2 SectorSize;
        public Vector2 TiltOffsetCoeficient = new Vector2(3f, 3f);

        private ZoomCamera _targetZoom;
        private Transform _targetTransform;
        private Transform _gameObjectTransform;
        private float _currentScale;
        private Vector3 _prevCameraPos;
        private Vector2 _positionRange;
        private Vector3 _originalOffset;
        private Vector3 _tiltOffset;
        private Vector2 _previousTiltOffset;

        protected void Start() {
            _targetTransform = Target.transform;
            _targetZoom = Target.GetComponent<ZoomCamera>();
            _gameObjectTransform = gameObject.transform;
            _tiltOffset = _gameObjectTransform.position;
            _originalOffset = _gameObjectTransform.localPosition;
            _currentScale = _gameObjectTransform.localScale.x;
            _prevCameraPos = _targetTransform.localPosition;
            // Computed once here, so a later change of orthographicSize or SectorSize does not
            // alter the range.
            _positionRange = ParallaxHelper.CalculateRange(SectorSize, Target.orthographicSize);
            // The scale is set before the first move because MoveObject takes both the current
            // scale and the object's resulting localScale.
            CheckCameraScale();
            _prevCameraPos = _targetTransform.localPosition;
            _gameObjectTransform.localPosition = ParallaxHelper.MoveObject(ref _prevCameraPos, _positionRange, MaxScale, _currentScale,
                                                                           _gameObjectTransform.localScale.x, SideOffset, _originalOffset,
                                                                           minXAndY, maxXAndY);
        }

        protected void Update() {
            // Zoom changes are picked up only when the camera's local position also changes, since
            // the scale is recomputed inside this check.
            if (_targetTransform.localPosition != _prevCameraPos) {
                CheckCameraScale();
                _prevCameraPos = _targetTransform.localPosition;
                _gameObjectTransform.localPosition = ParallaxHelper.MoveObject(ref _prevCameraPos, _positionRange, MaxScale, _currentScale,
                                                                               _gameObjectTransform.localScale.x, SideOffset, _originalOffset,
                                                                               minXAndY, maxXAndY);
            }
            // Runs every frame, reading and updating the stored tilt offsets by reference, and
            // uses the scale from the last camera move.
            _gameObjectTransform.position = ParallaxHelper.Tilt(ref _tiltOffset, ref _previousTiltOffset, TiltOffsetCoeficient, _currentScale,
                                                                _gameObjectTransform.position);
        }

        private void CheckCameraScale() {
            // Zoom is mapped linearly onto the scale, with Zoom equal to MaxZoom giving MaxScale
            // and Zoom equal to MinZoom giving 1. For example, with MaxScale 2, MinZoom 1 and
            // MaxZoom 3, a Zoom of 2 gives 1/2 × 1 + 1 = 1.5.
            _currentScale = (MaxScale - 1f) / (_targetZoom.MaxZoom - _targetZoom.MinZoom) * (_targetZoom.Zoom - _targetZoom.MinZoom) + 1f;
            _gameObjectTransform.localScale = new Vector3(_currentScale, _currentScale, _currentScale);
        }
    }
}
