/*
 * Keeps this object's uniform scale in step with a target widget's size, recomputing it on every
 * widget change while enabled.
 */
using UnityEngine;

namespace Assets.Views.Base.Common.Misc
{
    public class Scaler : MonoBehaviour
    {
        public UIWidget TargetSize;
        public float BaseWidth;
        public float BaseHeight;

        private void OnEnable()
        {
            if (TargetSize == null) { return; }

            TargetSize.onChange += OnDimensionsChange;
            OnDimensionsChange();
        }

        private void OnDisable()
        {
            if (TargetSize == null || TargetSize.onChange == null) { return; }

            TargetSize.onChange -= OnDimensionsChange;
        }

        private void OnDimensionsChange()
        {
            if (TargetSize == null) { return; }

            // Average of both axis ratios: a 1000x300 widget against a 500x300 base gives (2 + 1)
            // / 2 = 1.5.
            float scale = (TargetSize.width / BaseWidth + TargetSize.height / BaseHeight) / 2;
            transform.localScale = new Vector3(scale, scale, 1f);
        }
    }
}
