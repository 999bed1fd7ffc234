/*
 * Assembly-level attribute that carries source revision data for the build. Initialize finds it
 * among the loaded assemblies, then builds a long report (String), a short tag (ShortString) and a
 * Warn flag. The static properties stay null or false until Initialize has run.
 */
namespace Assets.Model.Base.Common
{
    using System;
    using System.Reflection;

    using Logging;
    using JetBrains.Annotations;

    /// <summary>
    /// AllowMultiple false allows at most one per assembly.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
    public class SvnRev : Attribute
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        [CanBeNull]
        public static SvnRev Current { get; private set; }
        public static bool Warn { get; private set; }
        public static string String { get; private set; }
        public static string ShortString { get; private set; }

        public long Revision;
        public string RevisionTime;
        public string BuildTime;
        public string UpdateRevRange;
        public bool LocalModifications;
        public bool MixedUpdateRevFound;



        public static void Initialize()
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                // The first loaded assembly that carries the attribute wins, in the order
                // GetAssemblies returns them.
                var attributes = asm.GetCustomAttributes(typeof(SvnRev), false);
                if (attributes.Length > 0)
                {
                    Current = (SvnRev)attributes[0];
                    break;
                }
            }

            // Set when the attribute is missing or the build has local modifications or mixed
            // update revisions.
            Warn = Current == null || Current.LocalModifications || Current.MixedUpdateRevFound;

            if (Current == null)
            {
                String = "SVN REVISION IS NOT FOUND (use SvnRev.cs.tmpl with project pre-build event)\r\n";
                Log.Warn(String);
                // Placeholder short tag when no attribute was found.
                ShortString = "??";
            }
            else
            {
                var s = string.Format("Code SVN rev.: {0}\r\nRev. time: {1}\r\nBuild time: {2}\r\n", Current.Revision, Current.RevisionTime, Current.BuildTime);
                // The short tag is the revision plus one suffix per flag: revision 1234 with both
                // flags set gives "1234m" and then "1234mu".
                var t = Current.Revision.ToString();

                if (Current.LocalModifications)
                {
                    s += "LOCAL CODE MODIFICATIONS WERE FOUND!\r\n";
                    t += "m";
                }

                if (Current.MixedUpdateRevFound)
                {
                    s += string.Format("MIXED UPDATE REVISIONS FOUND {0}\r\n", Current.UpdateRevRange);
                    t += "u";
                }

                String = s;
                ShortString = t;

                Log.Info(String);
            }
        }
    }
}
