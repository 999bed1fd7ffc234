/*
 * Recenters a UICenterOnChild on the child index held by the bound integer. A value change
 * recenters with animation when Animated is set. A layout reposition always recenters without
 * animation, and only the first time when RecenterOnRepositionOnce is set.
 */
using System.Collections;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Common.Binding.Core;
using Assets.Views.Common.Layouts;
using UnityEngine;

namespace Assets.Views.Base.Controls.Bindings
{
    /// <summary>
    /// выставляет минимальный срок анимации прокрутки на animationActivationDelaySeconds, для того чтоб
    /// когда выбирался активный диапозон месяца, минуты задачи, скрол бы сразу отмечал на нужную позицию
    /// без анимации и затем плавно крутил до нужной позиции
    /// </summary>
    public class ScrollToIndexBinding : NguiBinding
    {
        /// <summary>
        /// AnimationActivator may switch this from false to true at runtime; nothing here switches
        /// it back off.
        /// </summary>
        public bool Animated = true;
        public float AnimationActivationDelaySeconds;
        public LineLayout Layout;
        public bool RecenterOnRepositionOnce;
        /// <summary>
        /// Set by every handled reposition. With RecenterOnRepositionOnce, it blocks all later
        /// repositions.
        /// </summary>
        private bool _recentered;

        private UICenterOnChild _centerOnChild;

        private Property<int> _value;

        protected override void OnStart()
        {
            // Runs only when animation starts off and the delay is positive. With a zero delay,
            // animation stays off.
            if (!Animated && AnimationActivationDelaySeconds > 0f)
                StartCoroutine(AnimationActivator());
        }

        private IEnumerator AnimationActivator()
        {
            yield return new WaitForSeconds(AnimationActivationDelaySeconds);
            Animated = true;
        }

        protected override void Bind()
        {
            // Fetched from this object at bind time; Recenter uses it whenever the property
            // exists.
            _centerOnChild = GetComponent<UICenterOnChild>();

            _value = FindProperty<int>(Path);
            if (_value != null)
                _value.OnChange += ValueOnOnChange;

            if (!Layout)
                Layout = gameObject.GetComponent<LineLayout>();

            if (Layout)
                Layout.OnRepostion += LayoutOnRepostion;
        }

        protected override void Unbind()
        {
            if (_value != null)
                _value.OnChange -= ValueOnOnChange;

            if (Layout)
                Layout.OnRepostion -= LayoutOnRepostion;
        }

        private void LayoutOnRepostion()
        {
            if (RecenterOnRepositionOnce && _recentered)
                return;

            _recentered = true;
            Recenter(true);
        }

        private void ValueOnOnChange()
        {
            Recenter(false);
        }

        private void Recenter(bool forceNoAnimation = false)
        {
            // forceNoAnimation overrides Animated: Animated true with force set passes false, so
            // the scroll jumps.
            if (_value != null)
                _centerOnChild.RecenterOnIndex(_value.Read(), Animated && !forceNoAnimation);
        }
    }
}
