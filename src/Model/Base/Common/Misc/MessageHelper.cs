/*
 * Removes every square bracket but keeps the text between them, so [b]x[/b] becomes bx/b.
 */
using UnityEngine;

namespace Assets.Model.Base.Common.Misc
{
    public class MessageHelper
    {
        public static string FilterBb(string value)
        {
            int iBegin;
            while ((iBegin = value.IndexOf('[')) >= 0)
                value = value.Remove(iBegin, 1);
            while ((iBegin = value.IndexOf(']')) >= 0)
                value = value.Remove(iBegin, 1);
            return value;
        }
    }
}
