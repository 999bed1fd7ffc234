/*
 * On a true value, resets a widget's alpha and position and then replays position and alpha
 * tweens. A false value does nothing.
 */
using System;
using UnityEngine;

namespace Assets.Views.Common.Binding.UI
{
    [Obsolete]
    [AddComponentMenu("Braredex/Binding/Tween Position Binding")]
    [System.Serializable]
    public class TweenPositionBinding : NguiBooleanBinding
    {
        public float Duration;
        public float StartAlpha;
        public float TargetAlpha;
        public Vector3 StartPosition;
        public UIWidget Widget;
        public UIWidget LookAtObject;

        private TweenPosition _tweenPosition;

        protected override void OnAwake()
        {
            base.OnAwake();
            // Widget must be assigned in the inspector. Awake fails otherwise.
            if (Widget == null) throw new Exception("UIWidget wasn't found (TweenPositionBinding)");
            _tweenPosition = gameObject.GetComponent<TweenPosition>();
        }

        protected override void ApplyNewValue(bool newValue)
        {
            if (!newValue) return;

            // Start values are applied first so that both tweens begin from them.
            SetStartValues();

            if (_tweenPosition != null)
            {
                // Resetting before PlayForward restarts the tween even if it already played.
                _tweenPosition.ResetToBeginning();
                _tweenPosition.PlayForward();
            }


            TweenAlpha.Begin(gameObject, Duration, TargetAlpha);
        }

        private void SetStartValues()
        {
            if (Widget == null) return;
            Widget.alpha = StartAlpha;

            // Assigning a Vector2 to localPosition sets z to 0, so StartPosition.z is not used.
            var startPosWithLookAt = new Vector2(StartPosition.x, LookAtObject == null ? StartPosition.y : LookAtObject.transform.localPosition.y);
            transform.localPosition = startPosWithLookAt;
        }
    }
}
