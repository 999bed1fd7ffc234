/*
 * Animates a UISlider upward from the bound start value toward the bound end value by a fixed step
 * each frame. Every start-value change snaps the slider to the start and restarts the movement.
 * Update then advances it until it reaches or passes the end value read in that frame.
 */
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Base.Common.Binding.Core;
using Assets.Views.Common.Binding.Core;
using UnityEngine;

namespace Assets.Views.Controls.Bindings
{
    public class LoadingProgressAnimator : NguiBinding
    {
        #region fields

        /// <summary>
        /// Added once per Update, so speed depends on frame rate: going from 0.2 to 0.5 takes about
        /// 300 frames.
        /// </summary>
        private const float _movingSpeed = 0.001f;
        private float _speed;
        private float _delta;
        private float _movingValue;
        private Property<float> _startValue;
        private Property<float> _endValue;
        private bool _moveSlider;

        public BindingPath EndValue;
        public UISlider SliderReceiver;

        #endregion

        #region unity methods

        protected void Update()
        {
            if (_moveSlider)
            {
                _movingValue += _speed;
                SliderReceiver.value = _movingValue;

                // The end value is reread every frame, so raising it mid-run extends the run. The
                // last step can pass the end by up to one step.
                _delta = _endValue.Read() - _movingValue;
                if (_delta <= 0)
                {
                    _moveSlider = false;
                }
            }
        }

        #endregion

        #region protected methods

        protected override void RegisterPaths()
        {
            base.RegisterPaths();
            RegisterPath(ref EndValue);
        }

        protected override void Bind()
        {
            _startValue = FindProperty<float>(Path);
            _endValue = FindProperty<float>(EndValue);

            // Subscribed only when both properties exist, because Update reads the end value.
            if (_startValue != null && _endValue != null)
                _startValue.OnChange += SetProgressParameters;
        }

        protected override void Unbind()
        {
            if (_startValue != null)
                _startValue.OnChange -= SetProgressParameters;
        }

        protected void SetProgressParameters()
        {
            SliderReceiver.value = _startValue.Read();

            _delta = 0;
            _movingValue = _startValue.Read();
            _speed = _movingSpeed;
            _moveSlider = true;
        }

        #endregion
    }
}
