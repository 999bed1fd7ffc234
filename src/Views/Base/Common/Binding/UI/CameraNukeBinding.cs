/*
 * Shakes the object along its local Z. Randomly directed pushes from any number of overlapping
 * shakes are summed into a target offset, and the real position is eased toward it. StartSway
 * queues a shake that uses the inspector settings. Each frame, Update moves local Z toward
 * _shakedPosition.z, drifts _shakedPosition back toward the rest point and advances every shake.
 * Shaking stops once no shakes remain and Z is within the threshold of its start value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Views.Base.Common.Binding.UI
{
    public class CameraNukeBinding : MonoBehaviour
    {
        public float ReturnSpeed = 5f;
        public float MoveToShakenSpeed = 5f;
        public float MinShakeDistance = 1f;
        public float MaxShakeDistance = 2f;
        /// <summary>
        /// Scales the random push direction per axis before it is normalised, so a zero component
        /// removes that axis from the push.
        /// </summary>
        public Vector3 ShakeVector = new Vector3(1, 1, 1);

        public float Duration;
        public float AmountStart;
        public float AmountEnd;
        public int PushesCount;

        private Vector3 _shakedPosition;
        private float _startZ;
        private bool _shaking;

        /// <summary>
        /// Distance in local Z under which the object counts as back at rest.
        /// </summary>
        private const float StopThreshhold = 0.02f;

        /// <summary>
        /// Active shakes; expired ones are removed after each frame's update pass.
        /// </summary>
        private readonly List<ShakeData> _shakes = new List<ShakeData>(4);

        private class ShakeData
        {
            public bool Shake;
            public float ShakeTime;
            public float ShakeAmount;
            public float ShakeAmountStep;
            public float OnePushTime;
            public float PushElapsed;
            public Vector2 Epicenter;
        }

        void Start()
        {
            // The resting Z is captured once here, and every reset and return target uses it.
            _startZ = transform.localPosition.z;
            Reset();
        }

        void Update()
        {
            if (!_shaking)
                return;

            var pos = transform.localPosition;

            // Both lerps use deltaTime times a speed as their factor. At 60 fps with a speed of 5,
            // the factor is about 0.083, so each frame covers roughly 8% of the remaining gap.
            pos.z = Mathf.Lerp(pos.z, _shakedPosition.z, Time.deltaTime * MoveToShakenSpeed);
            _shakedPosition = Vector3.Lerp(_shakedPosition, TargetShakedPosition(), Time.deltaTime * ReturnSpeed);

            transform.localPosition = pos;

            UpdateShakes();
            CheckForStop();
        }

        Vector3 TargetShakedPosition()
        {
            return new Vector3(0, 0, _startZ);
        }

        public void StartSway(Vector3 goPos)
        {
            // The epicentre is this object's current world position, and the other settings come
            // from the inspector fields.
            ShakeAdditive(Duration, AmountStart, AmountEnd, PushesCount, transform.position);
        }

        private void ShakeAdditive(float seconds, float startAmount, float endAmount, int pushesCount, Vector2 epicenter)
        {
            _shaking = true;
            // Worked example: 1 second, amounts 0.5 to 0.1 and 4 pushes give one push every 0.25 s
            // and a step of -0.1. Each push adds the step first, so the pushes use 0.4, 0.3, 0.2
            // and 0.1.
            _shakes.Add(new ShakeData()
            {
                Shake = true,
                ShakeTime = seconds,
                ShakeAmount = startAmount,
                OnePushTime = seconds / pushesCount,
                ShakeAmountStep = (endAmount - startAmount) / pushesCount,
                Epicenter = epicenter,
                PushElapsed = 0,
            });
        }

        void UpdateShakes()
        {
            foreach (var shake in _shakes)
            {
                UpdateShake(shake);
            }
            //rebuild shakes
            _shakes.RemoveAll(p => !p.Shake);
        }

        private void UpdateShake(ShakeData shake)
        {
            shake.ShakeTime -= Time.deltaTime;

            if (shake.ShakeTime >= 0)
            {
                shake.PushElapsed += Time.deltaTime;
                // If a frame is longer than OnePushTime, the loop catches up on several pushes,
                // and any leftover time carries into the next push.
                while (shake.PushElapsed >= shake.OnePushTime)
                {
                    var randomShift = UnityEngine.Random.insideUnitSphere;
                    randomShift = Vector3.Scale(randomShift, ShakeVector);
                    // After normalising, the push length is exactly the current amount times the
                    // distance factor.
                    randomShift.Normalize();

                    shake.ShakeAmount += shake.ShakeAmountStep;

                    float distanceModificator = GetDistanceModificator(shake);
                    randomShift *= shake.ShakeAmount*distanceModificator;

                    _shakedPosition += randomShift;
                    shake.PushElapsed -= shake.OnePushTime;
                }
            }
            else
            {
                shake.Shake = false;
            }
        }

        /// <summary>
        /// The factor is 1 at or within MinShakeDistance of the epicentre and falls linearly to 0.
        /// With Min 1 and Max 2, a distance of 2 gives (2-1)/2 = 0.5 and a factor of 0.5; from a
        /// distance of 3 on, the factor is 0. Distance is measured in XY only, since both points
        /// are Vector2.
        /// </summary>
        private float GetDistanceModificator(ShakeData shake)
        {
            var distance = Vector2.Distance(transform.position, shake.Epicenter);
            var distanceModificator = (distance - MinShakeDistance)/MaxShakeDistance;
            var result = 1 - Mathf.Clamp01(distanceModificator);
            return result;
        }

        private void CheckForStop()
        {
            // Shaking ends only when every shake has expired and Z has settled; until then, Update
            // keeps easing toward the rest point.
            if (_shakes.Count == 0)
            {
                if (Mathf.Abs(transform.localPosition.z - _startZ) < StopThreshhold)
                {
                    Reset();
                }
            }
        }

        /// <summary>
        /// Snaps local Z to the rest value and clears the target offset, so no residual offset
        /// remains after a stop.
        /// </summary>
        private void Reset()
        {
            _shakedPosition = TargetShakedPosition();
            var curPos = transform.localPosition;
            curPos.z = _startZ;
            transform.localPosition = curPos;
            _shaking = false;
        }

        [ContextMenu("Test sway")]
        public void Test()
        {
            StartSway(transform.position);
        }
    }
}
