/*
 * Moves a slider toward each newly bound value by a fixed Step per frame instead of jumping to it.
 * Enabling resets the slider to 0 and starts the ReachValue coroutine. Every SetValue stores the
 * target and restarts that coroutine, so only one walk runs at a time.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Assets.Views.Common.Binding.UI
{
    [AddComponentMenu("Braredex/Bindings/Animated Slider Binding")]
    [Obsolete("Not used. Delete this", true)]
    class AnimatedSliderBinding : NguiSliderBinding
    {
        protected float TargetValue;

        [Range(float.Epsilon, 0.1f)]
        public float Step = 0.01f;

        protected override void OnEnabled()
        {
            base.OnEnabled();
            if (UiSliderReceiver)
            {
                UiSliderReceiver.value = 0;
            }
            StartCoroutine("ReachValue");
        }

        protected override void SetValue(double val)
        {
            if (UiSliderReceiver == null) return;
            TargetValue = (float)val;
            StopCoroutine("ReachValue");
            StartCoroutine("ReachValue");
        }

        protected void ApplyValue(double val)
        {
            if (UiSliderReceiver == null) return;
            // StopPosition is StopValue as a fraction of Max, or 0 when StopValue is exactly 1.
            if (StopValue != 1d)
            {
                UiSliderReceiver.StopPosition = StopValue / Max;
            }
            else
            {
                UiSliderReceiver.StopPosition = 0d;
            }
            UiSliderReceiver.value = (float)val;
        }

        protected IEnumerator ReachValue()
        {
            while (Math.Abs(TargetValue - UiSliderReceiver.value) > 0)
            {
                float diff = TargetValue - UiSliderReceiver.value;
                // Example: slider 0.20, target 0.235, Step 0.01. Three frames move the slider to
                // 0.23; the remaining 0.005 is within Step, so the value snaps to 0.235 and the
                // loop ends without another yield.
                if (Math.Abs(diff) > Step)
                {
                    UiSliderReceiver.value = UiSliderReceiver.value + Step*Math.Sign(diff);
                    yield return null;
                }
                else
                {
                    UiSliderReceiver.value = TargetValue;
                }
            }
        }
    }
}
