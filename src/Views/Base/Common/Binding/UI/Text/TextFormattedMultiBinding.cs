/*
 * Builds a UILabel's text from several bound FormattedString values in two passes. The first value
 * goes through the first format of the first FormatHolder, and the result becomes the outer format
 * string. Each later value is formatted by the holder its Index picks, and fills the outer
 * placeholders in order.
 */
using System;
using Assets.Views.Common.Binding.Core;
using Assets.Views.Common.Binding.Core.Helpers;

namespace Assets.Views.Base.Common.Binding.UI.Text
{
    [Serializable]
    public class FormattedString
    {
        public string Value;
        public int Index;
    }
    [Serializable]
    public class FormatHolder
    {
        public string[] Formats;
    }

    public class TextFormattedMultiBinding : NguiMultiPropertiesBinding<FormattedString>
    {
        public UILabel Label;
        public System.Collections.Generic.List<FormatHolder> FormatsList;

        protected override PropertiesHelper<FormattedString> CreateHelper()
        {
            return null;
        }

        protected override void OnChange()
        {
            if (Label == null)
                return;

            // With no paths there is no first value, so this returns before any base processing.
            if (Paths.Count == 0)
                return;

            base.OnChange();

            FormattedString firstValue = Values[0];
            if (firstValue == null)
                return;

            var parameters = new object[Values.Length - 1];

            // This is the fallback format. It is used for the first value and for any later value
            // whose position lies past its holder's Formats array.
            var firstFormat = FormatsList[0].Formats[0];

            for (int i = 1; i < Values.Length; i++)
            {
                FormattedString value = Values[i];
                // A skipped value leaves a null slot in parameters, and string.Format renders that
                // slot as empty text.
                if (value == null || value.Value == null)
                    continue;

                FormatHolder holder = FormatsList[value.Index];
                // Example: Values[2] with Index 1 uses FormatsList[1].Formats[1]. If that holder
                // has only one format, firstFormat is used instead.
                string currentFormat = i - 1 >= holder.Formats.Length ? firstFormat : holder.Formats[i - 1];
                parameters[i - 1] = string.Format(currentFormat, value.Value);
            }

            string currentFirstFormat = string.Format(firstFormat, firstValue.Value);
            Label.text = string.Format(currentFirstFormat, parameters);
        }
    }
}
