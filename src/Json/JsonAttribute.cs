using System;

namespace Json
{
    /// <summary>
    /// Marks a field or property that JsonMain writes and reads, under the key Name; without a
    /// name the member's own name is the key. Members without this attribute are left out.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class JsonAttribute : Attribute
    {
        public JsonAttribute()
        {
        }

        public JsonAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        /// <summary>
        /// A transient member is left out, as with JsonSkip.
        /// </summary>
        public bool IsTransient { get; set; }
    }
}
