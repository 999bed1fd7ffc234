/*
 * Holds a troop path's endpoints and raises OnChange when they are set or, for shadow paths, when
 * the start moves. From and To are the fixed endpoints used for interpolation and rotation. Start
 * and Finish are the drawn endpoints, and UpdateShadow may move Start.
 */
using System;
using UnityEngine;

namespace Assets.Views.Base.GlobalMap.Troops
{
    public class GlobalMapTroopsTrajectory : MonoBehaviour
    {
        public Vector3 From;
        public Vector3 To;

        public Vector3 Start;
        public Vector3 Finish;

        public Action OnChange;

        private bool _isShadow;

        private GameObject _camera;

        private GameObject Camera
        {
            get
            {
                // Looked up by tag lazily on first use.
                if (ReferenceEquals(_camera, null))
                {
                    _camera = GameObject.FindGameObjectWithTag("MapCamera");
                }

                return _camera;
            }
        }

        public void Set(Vector3 from, Vector3 to, bool isShadow = false)
        {
            From = from;
            To = to;

            // Copies taken at Set time; UpdateShadow changes only Start, leaving From for
            // interpolation.
            Start = new Vector3(from.x, from.y, from.z);
            Finish = new Vector3(to.x, to.y, to.z);
            _isShadow = isShadow;

            if (OnChange != null)
            {
                OnChange();
            }
        }

        public Vector3 CalculatePoint(float time, float? finishDistance = null)
        {
            if (finishDistance != null)
            {
                // Shortens the run by finishDistance: with From to To of length 10 and
                // finishDistance 2, time 1 becomes 0.8, stopping 2 units before To.
                var coeff = (1 - finishDistance.Value / Vector3.Distance(From, To));
                time *= coeff;
            }

            // Linear interpolation, so time 0 is From and 1 is To.
            var position = From * (1 - time);
            position += time * To;
            return position;
        }

        public void UpdateShadow(Vector3 start)
        {
            if (!_isShadow)
            {
                return;
            }

            Start = start;

            if (OnChange != null)
            {
                OnChange();
            }
        }

        public Quaternion CalculateRotation()
        {
            var flyDirectionVector = new Vector2(From.x, From.y);
            var flyTargetVector = new Vector2(To.x, To.y);

            var newVec = flyTargetVector - flyDirectionVector;
            newVec.Normalize();

            // Atan2(x, y) measures from the +Y axis: direction (1, 0) gives 90, so the result is
            // Euler(0, 90, 0).
            var angle = Mathf.Rad2Deg * Math.Atan2(newVec.x, newVec.y);
            return Quaternion.Euler((float) angle - 90, 90, 0);
        }

        public Vector3 GetEulerAngles()
        {
            var lookRotation = (To - From).normalized;

            // Uses the camera's forward as the up hint, then applies a fixed correction.
            var eulerAngles = (Quaternion.LookRotation(lookRotation, Camera.transform.forward) * Quaternion.Euler(-90, 90, 0)).eulerAngles;

            return eulerAngles;
        }
    }
}
