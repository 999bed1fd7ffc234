/*
 * Joins the values of several properties into one label through Format. The values come from the
 * NguiMultiPropertiesBinding base and are turned into text by the TextPropertiesHelper that
 * CreateHelper supplies.
 */
using Assets.Views.Common.Binding.Core;
using Assets.Views.Common.Binding.Core.Helpers;

namespace Assets.Views.Common.Binding.UI.Text
{
    /// <summary>
    /// Formats several properties into this object's label: Format "{0} / {1}" with 3 and 10
    /// gives "3 / 10".
    /// </summary>
    public class NguiTextMultiBinding : NguiMultiPropertiesBinding<string>
    {
        /// <summary>
        /// The default "{0}" shows only the first value.
        /// </summary>
        public string Format = "{0}";

        private UILabel _label;

        protected override void OnAwake()
        {
            base.OnAwake();
            _label = GetComponent<UILabel>();
        }

        protected override PropertiesHelper<string> CreateHelper()
        {
            return new TextPropertiesHelper();
        }

        protected override void OnChange()
        {
            base.OnChange();
            // Nothing is written while there are no values yet or no label on the object.
            if (Values != null && _label != null)
            {
                _label.text = GetCurrentValue();
            }
        }

        protected virtual string GetCurrentValue()
        {
            return string.Format(Format, Values);
        }
    }
}
