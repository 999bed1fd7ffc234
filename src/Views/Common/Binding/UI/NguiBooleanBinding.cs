using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Common.Binding.Core;

namespace Assets.Views.Common.Binding.UI
{
    /// <summary>
    /// Reads a boolean property and hands its value to ApplyNewValue; a missing property counts as
    /// false.
    /// </summary>
    public abstract class NguiBooleanBinding : NguiBinding
    {
        private Property<bool> _property;

        protected override void Bind()
        {
            _property = FindProperty<bool>(Path);
            if (_property != null)
            {
                _property.OnChange += OnChange;
            }
        }

        protected override void Unbind()
        {
            Unsubscribe(ref _property);
        }

        protected override void OnChange()
        {
            ApplyNewValue(_property != null && _property.Value);
            base.OnChange();
        }

        protected abstract void ApplyNewValue(bool newValue);
    }
}
