using System;

namespace Json
{
    /// <summary>
    /// Leaves a field or property out of the JSON text, whatever other attribute it has.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class JsonSkipAttribute : Attribute
    {
    }
}
