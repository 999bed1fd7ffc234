/*
 * Moves a tech-tree background vertically with the tree's scroll offset and then tilts it. Start
 * finds the scene's TechTreeElementCount and remembers the object's starting local position. Every
 * Update reads that component's scroll offset and element count, recomputes the movement range and
 * places the object on its local Y axis through ParallaxHelper. It then replaces the object's
 * world position with a tilted one.
 */
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using UnityEngine;


namespace Assets.ViewModel.Base.Controls
{
    public class ScientificCenterParallax : MonoBehaviour
    {
        public TechTreeElementCount TechCountObject;

        public Vector2 Max;
        public Vector2 Min;
        public Vector2 TiltOffsetCoeficient = new Vector2(3, 3);

        #region view fields

        public float ElementSize = 349;
        public Vector2 SideOffset = new Vector2(0, 300);

        #endregion

        #region Private fields     

        private Vector3 _prevTargetPos;
        private Transform _gameObjectTransform;
        
        private Vector3 _tiltOffset;
        private Vector2 _previousTiltOffset;
        private Vector2 _positionRange;

        private Vector3 _originalOffset;

        #endregion

        #region init

        protected void Start()
        {
            // Overwrites any reference set in the inspector with the first TechTreeElementCount
            // found in the scene.
            TechCountObject = (TechTreeElementCount)FindObjectOfType(typeof(TechTreeElementCount));

            // Range height is element count times ElementSize, e.g. 10 elements at 349 give 3490.
            // ElementCount is read again in every Update, so a count filled in later is picked up.
            _positionRange = ParallaxHelper.CalculateRange(new Vector2(900, TechCountObject.ElementCount * ElementSize), 1f);
            _gameObjectTransform = gameObject.transform;
                // Baseline local position passed to every MoveObject call, so the shift is
                // computed from where the object started.
                _originalOffset = _gameObjectTransform.localPosition;
        }
        #endregion

        protected void Update()
        {
            // Only Y is refreshed from the scroll offset. X and Z of the stored target keep what
            // MoveObject last left in them through ref.
            _prevTargetPos.y = TechCountObject.CurrentOffset;
            _positionRange = ParallaxHelper.CalculateRange(new Vector2(900, TechCountObject.ElementCount * ElementSize), 1f);

            var shiftObject = ParallaxHelper.MoveObject(ref _prevTargetPos,_positionRange, 1, 1,
                _gameObjectTransform.localScale.x, SideOffset, _originalOffset, Min, Max);

            // Only the local Y from the helper is applied, and local X and Z are kept.
            _gameObjectTransform.localPosition = new Vector3(_gameObjectTransform.localPosition.x,shiftObject.y,_gameObjectTransform.localPosition.z);
            
            // Tilt runs after the Y move, so it works on the already shifted world position.
            _gameObjectTransform.position = ParallaxHelper.Tilt(ref _tiltOffset, ref _previousTiltOffset, TiltOffsetCoeficient, 1, _gameObjectTransform.position);
        }
        
    }
}
