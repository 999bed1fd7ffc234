/*
 * Holds one localized string read from the JSON member "c". It converts implicitly to string,
 * giving null for a null instance.
 */
using Json;

namespace Assets.Model.Base.Common.Localization
{
    public class LocalizedText
    {
        [JsonAttribute("c")]
        public string Value = null;

        public override string ToString()
        {
            return Value;
        }

        public static implicit operator string(LocalizedText text)
        {
            return text == null ? null : text.Value;
        }

        public LocalizedText() { }
    }
}
