/*
 * Turns a form type into a screen name and hands it to the analytics manager through an extension
 * method. The name is currently the enum name for every type. LogScreen logs a warning and falls
 * back to that enum name whenever the mapping yields nothing.
 */
using Assets.Model.Base;
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Common.Logging;
using System.Reflection;
using Assets.Model.Base.Common.Misc;


namespace Assets.ViewModel.Base.Common
{
    public static class FormsAnalytics
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        private static string GetScreenName(FormType type, object state = null)
        {
            string res = null;
            switch(type)
            {
                default: 
                    res = type.ToString();
                    break;
            }
            return res;
        }

        public static void LogScreen(this AnalyticsManager manager, FormType type, object state = null)
        {
            string name = FormsAnalytics.GetScreenName(type, state);
            // Guards against a mapping that returns null or empty, so the manager receives at
            // least the enum name.
            if (string.IsNullOrEmpty(name))
            {
                Log.Warn("Empty screen name");
                name = type.ToString();
            }
            manager.LogScreen(name);
        }
    }
}
