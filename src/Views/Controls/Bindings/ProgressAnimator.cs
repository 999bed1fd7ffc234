/*
 * Moves a UISlider toward full at a steady rate. Each change of the bound current value or
 * remaining time recomputes the speed that reaches 1 when the time runs out. Update adds speed
 * times frame delta each frame. The slider snaps to the current value only when they differ by
 * more than the threshold, so small drift is tolerated.
 */
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Base.Common.Binding.Core;
using Assets.Views.Common.Binding.Core;
using UnityEngine;

namespace Assets.Views.Controls.Bindings
{
    public class ProgressAnimator : NguiBinding
    {
        #region fields

        private const float MinSliderUpdateThreshold = 0.01f;

        protected UISlider UiSliderReceiver;
        protected Property<float> LeftTime;
        protected Property<float> CurrentValue;

        protected float NormalizationDeltaTime = 1f;
        protected float PastTime = -1f;
        protected float Speed;

        public BindingPath LeftTimePath;

        #endregion

        #region public methods

        /// <summary>
        /// Recomputes speed and may snap the slider without a property change.
        /// </summary>
        public void ForceUpdate()
        {
            OnChange();
        }

        #endregion

        #region protected methods

        protected override void RegisterPaths()
        {
            base.RegisterPaths();
            RegisterPath(ref LeftTimePath);
        }

        protected override void OnAwake()
        {
            UiSliderReceiver = gameObject.GetComponent<UISlider>();
        }

        protected override void Bind()
        {
            CurrentValue = FindProperty<float>(Path);
            if (CurrentValue != null)
                CurrentValue.OnChange += OnChange;

            LeftTime = FindProperty<float>(LeftTimePath);
            if (LeftTime != null)
                LeftTime.OnChange += OnChange;
        }

        protected override void Unbind()
        {
			if (LeftTime != null)
			{
				LeftTime.OnChange -= OnChange;
				LeftTime = null;
			}

			if (CurrentValue != null)
			{
				CurrentValue.OnChange -= OnChange;
				CurrentValue = null;
			}
        }

        protected override void OnChange()
        {
			if (CurrentValue == null)
				return;

			// For example, value 0.4 with 30 seconds left gives 0.02 per second. With no time
			// property, or zero time left, movement stops.
			if (LeftTime != null && LeftTime.Read() > 0.0f)
				Speed = (1.0f - CurrentValue.Read()) / LeftTime.Read();
			else
				Speed = 0;

			// Speed is already updated before this return, so a change within 0.01 still alters
			// the rate but skips base.OnChange.
			if (Mathf.Abs(CurrentValue.Read() - (UiSliderReceiver.value)) <= MinSliderUpdateThreshold)
				return;

			UiSliderReceiver.value = CurrentValue.Value;

            base.OnChange();
        }

        protected void Update()
        {
            // A NaN slider value is reset to 0 before the step is added.
            if (float.IsNaN(UiSliderReceiver.value))
                UiSliderReceiver.value = 0;

            UiSliderReceiver.value += Speed*Time.deltaTime;
        }
		#endregion
    }
}
