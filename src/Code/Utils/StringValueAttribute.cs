using System;

namespace Assets.Code.Utils
{
    /// <summary>
    /// Gives an enum member the text to show or send in place of its name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class StringValueAttribute : Attribute
    {
        public StringValueAttribute(string value)
        {
            Value = value;
        }

        public string Value { get; private set; }
    }
}
