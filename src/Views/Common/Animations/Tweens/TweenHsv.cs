using System.Diagnostics.CodeAnalysis;
using UnityEngine;

namespace Assets.Views.Common.Animations.Tweens
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    [SuppressMessage("ReSharper", "FieldCanBeMadeReadOnly.Local")]
    [AddComponentMenu("Braredex/Tween/Tween HSV")]
    public class TweenHsv : UITweener
    {
        private bool mCached;

        private UIWidget mWidget;

        /// <summary>
        /// Start value.
        /// </summary>
        public Vector3 from = new Vector3(0f, 1f, 1f);

        /// <summary>
        /// Target value.
        /// </summary>
        public Vector3 to = new Vector3(0f, 1f, 1f);

        /// <summary>
        /// Looks up the widget once; it throws if there is none, so this tween needs a UIWidget
        /// beside it.
        /// </summary>
        private void Cache()
        {
            mCached = true;
            mWidget = GetComponent<UIWidget>();
            if (mWidget == null)
                throw new System.NullReferenceException("GameObject must containe UIWidget");
        }

        /// <summary>
        /// Tween's current value.
        /// </summary>

        public Vector3 value
        {
            get
            {
                if (!mCached) Cache();
                return mWidget != null ? mWidget.Hsv : UIGeometry.HSVzero;
            }
            set
            {
                if (!mCached) Cache();
                if (mWidget != null) mWidget.Hsv = value;
            }
        }

        /// <summary>
        /// Tween the value.
        /// </summary>

        protected override void OnUpdate(float factor, bool isFinished)
        {
            // factor is the tween's progress, and from and to are interpolated per component.
            value = Vector3.Lerp(from, to, factor);
        }

        /// <summary>
        /// Start the tweening operation.
        /// </summary>

        static public TweenHsv Begin(GameObject go, float duration, Vector3 hsv)
        {
            TweenHsv comp = Begin<TweenHsv>(go, duration);
            // Starts from the widget's current HSV so the tween continues from what is shown.
            comp.from = comp.value;
            comp.to = hsv;

            // A zero or negative duration applies the target at once and disables the tween.
            if (duration <= 0f)
            {
                comp.Sample(1f, true);
                comp.enabled = false;
            }
            return comp;
        }

        /// <summary>
        /// Set the 'from' to the current value.
        /// </summary>

        [ContextMenu("Set 'From' to current value")]
        public override void SetStartToCurrentValue() { from = value; }

        /// <summary>
        /// Set the 'to' to the current value.
        /// </summary>

        [ContextMenu("Set 'To' to current value")]
        public override void SetEndToCurrentValue() { to = value; }

        /// <summary>
        /// Assume the values of the specified tween.
        /// </summary>

        [ContextMenu("Assume value of 'From'")]
        void SetCurrentValueToStart() { value = from; }

        /// <summary>
        /// Assume the values of the specified tween.
        /// </summary>

        [ContextMenu("Assume value of 'To'")]
        void SetCurrentValueToEnd() { value = to; }
    }
}
