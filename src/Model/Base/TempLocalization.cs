/*
 * Every read of Strings returns a new empty dictionary, so changes made by callers never persist.
 */
using System.Collections.Generic;

namespace Assets.Model.Base
{
    public static class TempLocalization
    {
        public static Dictionary<string, string> Strings
        {
            get { return new Dictionary<string, string> {}; }
        }
    }
}
