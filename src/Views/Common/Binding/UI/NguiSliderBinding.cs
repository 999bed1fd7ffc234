namespace Assets.Views.Common.Binding.UI
{
    /// <summary>
    /// Shows a number as the fill of this object's slider, as a fraction of Max: 50 with Max 200
    /// fills a quarter.
    /// </summary>
    public class NguiSliderBinding : NguiNumericBinding
    {
        public double Max = 1d;

        /// <summary>
        /// The value the slider marks as its stop; 1 means no stop.
        /// </summary>
        public double StopValue = 1d;

        protected UISlider UiSliderReceiver;

        protected override void OnAwake()
        {
            base.OnAwake();
            UiSliderReceiver = GetComponent<UISlider>();
        }

        protected override void ApplyNewValue(double newValue)
        {
            SetValue(Max != 0d ? newValue / Max : newValue);
        }

        protected virtual void SetValue(double val)
        {
            if (UiSliderReceiver != null)
            {
                UiSliderReceiver.value = (float) val;
            }
        }
    }
}
