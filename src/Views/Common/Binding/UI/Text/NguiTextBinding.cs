/*
 * Binds one property at Path to the UILabel found on the same object in OnAwake. Bind points the
 * text helper's getter at the property and subscribes to its changes, and Unbind undoes both. Each
 * change writes the helper's text to the label.
 */
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Common.Binding.Core;
using Assets.Views.Common.Binding.Core.Helpers;

namespace Assets.Views.Common.Binding.UI.Text
{
    /// <summary>
    /// Shows a property of any type as text on this object's label; a missing value shows as an
    /// empty text.
    /// </summary>
    public class NguiTextBinding : NguiBinding
    {
        private readonly TextPropertiesHelper _helper = new TextPropertiesHelper();
        private Property _property;
        private UILabel _label;

        protected override void OnAwake()
        {
            base.OnAwake();
            _label = GetComponent<UILabel>();
        }

        protected override void Bind()
        {
            _property = FindProperty(Path);
            _helper.UpdateGetter(_property);
            // When no property is found, the helper is still given null and no handler is added.
            if (_property != null)
            {
                _property.OnChange += OnChange;
            }
        }

        protected override void Unbind()
        {
            Unsubscribe(ref _property);
            _helper.UpdateGetter(null);
        }

        protected override void OnChange()
        {
            ApplyNewValue(_helper.GetValue() ?? string.Empty);
            base.OnChange();
        }

        /// <summary>
        /// Subclasses can override how the text is applied; without a label nothing is written.
        /// </summary>
        protected virtual void ApplyNewValue(string newValue)
        {
            if (_label != null)
            {
                _label.text = newValue;
            }
        }
    }
}
