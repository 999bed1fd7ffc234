/*
 * Provides the single-path binding and helpers that tell which sides of a binding direction must
 * be watched or updated.
 */
using Assets.Views.Base.Common.Binding.Core;
using Assets.Views.Common.Utils;
using UnityEngine;

namespace Assets.Views.Common.Binding.Core
{
    public static class NguiBindingDirectionExtensions
    {
        public static bool NeedsViewTracking(this NguiBindingDirection val)
        {
            // Automatic counts as both directions; values other than Automatic, ViewToModelOnly
            // and ModelToViewOnly return false from both checks.
            return val == NguiBindingDirection.Automatic || val == NguiBindingDirection.ViewToModelOnly;
        }

        public static bool NeedsViewUpdate(this NguiBindingDirection val)
        {
            return val == NguiBindingDirection.Automatic || val == NguiBindingDirection.ModelToViewOnly;
        }
    }

	public class NguiBinding : NguiBaseBinding
    {
        public BindingPath Path;

        protected override void RegisterPaths()
        {
            // Through ref, a null serialized Path is replaced with an empty one.
            RegisterPath(ref Path);
        }
    }
}
