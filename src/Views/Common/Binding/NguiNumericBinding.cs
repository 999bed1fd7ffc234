using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Common.Binding.Core;
using Assets.Views.Common.Binding.Core.Helpers;

namespace Assets.Views.Common.Binding
{
    /// <summary>
    /// Reads a property of any numeric type or enum as a double and hands it to ApplyNewValue; a
    /// missing property gives 0.
    /// </summary>
    public abstract class NguiNumericBinding : NguiBinding
    {
        private readonly NumericPropertiesHelper _helper = new NumericPropertiesHelper();
        private Property _property;

        protected override void Bind()
        {
            _property = FindProperty(Path);
            if (_property != null && _helper.UpdateGetter(_property))
            {
                _property.OnChange += OnChange;
            }
            else
            {
                _property = null;
            }
        }

        protected override void Unbind()
        {
            Unsubscribe(ref _property);
        }

        protected override void OnChange()
        {
            ApplyNewValue(_property != null ? _helper.GetValue() : 0);
            base.OnChange();
        }

        protected abstract void ApplyNewValue(double newValue);
    }
}
