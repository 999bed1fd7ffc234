/*
 * Binds an int property both ways to a UIInput on the same object. Typed text is parsed, clamped
 * against optional Min, Stop and Max properties, written to the target property, and echoed back
 * to the input. Property changes go to the input and an optional UILabel, and also raise
 * OnValueChange. ValidaeOnSubmitOnly chooses whether parsing happens on submit or on every edit.
 */
using System;
using System.Globalization;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Base.Common.Binding.Core;
using Assets.Views.Common.Binding.Core;
using Assets.Views.Common.Binding.Utils;
using UnityEngine;

namespace Assets.Views.Common.Binding.UI.Text
{
    [RequireComponent(typeof(UIInput))]
    [AddComponentMenu("NGUI/NData/Numeric Text Binding")]
    public class NumericTextBinding : NguiBinding
    {
        public BindingPath MinPath;
        /// <summary>
        /// Upper limit that takes priority over Max. It is checked only when MaxPath is also bound.
        /// </summary>
        public BindingPath StopPath;
        public BindingPath MaxPath;
        /// <summary>
        /// When true, input is parsed only on submit. When false, it is parsed on each change.
        /// </summary>
        public bool ValidaeOnSubmitOnly;
        private Property<int> _targetProperty;
        private Property<int> _targetMaxProperty;
        private Property<int> _targetStopProperty;
        private Property<int> _targetMinProperty;
        private UIInput _UiInputReceiver;
        private UILabel _UiLabelReceiver;
        public string Format = "{0}";
        /// <summary>
        /// Raised from OnChange with the target property's current value.
        /// </summary>
        public event Action<int> OnValueChange;

        protected virtual string LocalizedFormat
        { get { return NguiUtils.LocalizeFormat(Format); } }

        protected override void OnAwake()
        {
            base.OnAwake();
            _UiInputReceiver = gameObject.GetComponent<UIInput>();
            _UiLabelReceiver = gameObject.GetComponent<UILabel>();
            // The input handlers are registered once here, independently of Bind and Unbind.
            _UiInputReceiver.onSubmit.Add(new EventDelegate(InputOnSubmit));
            _UiInputReceiver.onChange.Add(new EventDelegate(InputOnChange));
        }

        protected void InputOnSubmit()
        {
            if (ValidaeOnSubmitOnly) OnInputChanged();
        }

        protected void InputOnChange()
        {
            if (!ValidaeOnSubmitOnly) OnInputChanged();
        }

        protected override void RegisterPaths()
        {
            base.RegisterPaths();
            RegisterNotEmptyPath(MinPath);
            RegisterNotEmptyPath(StopPath);
            RegisterNotEmptyPath(MaxPath);
        }

        protected override void Unbind()
        {
            Unsubscribe(ref _targetProperty);
            Unsubscribe(ref _targetMaxProperty);
            Unsubscribe(ref _targetStopProperty);
            Unsubscribe(ref _targetMinProperty);
        }

        /// <summary>
        /// The limit properties are looked up but not subscribed to. Their current values are read
        /// on each SetValue call.
        /// </summary>
        protected override void Bind()
        {
            if (!MaxPath.Empty)
            {
                _targetMaxProperty = FindProperty<int>(MaxPath);
            }
            if (!StopPath.Empty)
            {
                _targetStopProperty = FindProperty<int>(StopPath);
            }
            if (!MinPath.Empty)
            {
                _targetMinProperty = FindProperty<int>(MinPath);
            }
            _targetProperty = FindProperty<int>(Path);
            if (_targetProperty != null)
            {
                _targetProperty.OnChange += OnChange;
            }
        }

        /// <summary>
        /// Example with Min 1, Stop 50 and Max 100: 70 and 120 both become 50, 0 becomes 1, and 30
        /// passes unchanged. Without Max, only Min applies. A clamped value also rewrites the input
        /// text to the limit.
        /// </summary>
        public void SetValue(int newValue)
        {
            if (_targetMaxProperty != null)
            {
                if (_targetStopProperty != null && newValue > _targetStopProperty)
                {
                    _UiInputReceiver.value = _targetStopProperty.Value.ToString(CultureInfo.InvariantCulture);
                    SetNewValue(_targetStopProperty.Value);
                    return;
                }
                if (newValue > _targetMaxProperty)
                {
                    _UiInputReceiver.value = _targetMaxProperty.Value.ToString(CultureInfo.InvariantCulture);
                    SetNewValue(_targetMaxProperty.Value);
                    return;
                }
            }

            if (_targetMinProperty != null && newValue < _targetMinProperty)
            {
                _UiInputReceiver.value = _targetMinProperty.Value.ToString(CultureInfo.InvariantCulture);
                SetNewValue(_targetMinProperty.Value);
                return;
            }

            SetNewValue(newValue);
        }

        /// <summary>
        /// Does nothing when the target property is not bound, so the typed text stays as entered.
        /// </summary>
        private void SetNewValue(int newValue)
        {
            if (_targetProperty != null)
            {
                _targetProperty.Set(newValue);
                ApplyNewValue(newValue);
            }
        }

        protected override void OnChange()
        {
            if (_targetProperty == null) return;
            var newValue = (int)_targetProperty;
            if (OnValueChange != null) OnValueChange(newValue);
            
            ApplyNewValue(newValue);
            base.OnChange();
        }

        /// <summary>
        /// Integer parsing is tried first. Decimal text falls back to double and is truncated, so
        /// "12.9" gives 12 and "-3.5" gives -3. Text that fails both parses leaves intValue at 0,
        /// and 0 is then clamped as usual.
        /// </summary>
        protected void OnInputChanged()
        {
            string inputValue = _UiInputReceiver.value;
            int intValue;
           
            if (!int.TryParse(inputValue, out intValue))
            {
                double doubleVal;
                if (double.TryParse(inputValue, out doubleVal))
                {
                    SetValue((int)doubleVal);
                    return;
                }
            }
            SetValue(intValue);
        }

        /// <summary>
        /// Virtual so that subclasses can change how the value is displayed.
        /// </summary>
        protected virtual void ApplyNewValue(int newValue)
        {
            if (_UiInputReceiver != null) _UiInputReceiver.value = newValue.ToString(CultureInfo.InvariantCulture);
            if (_UiLabelReceiver != null) _UiLabelReceiver.text = newValue.ToString(CultureInfo.InvariantCulture);
        }
    }
}
