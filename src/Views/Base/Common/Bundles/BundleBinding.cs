/*
 * Passes each new bound text value to the assigned BundleLoader's ApplyAsset; while Target is
 * unset, changes are silently ignored.
 */
using UnityEngine;
using Assets.Views.Common.Binding.UI.Text;

namespace Assets.Views.Base.Common.Bundles
{
    [AddComponentMenu("Braredex/Binding/Bundle Binding")]
    public class BundleBinding : NguiTextBinding
    {
        public BundleLoader Target;
        protected override void ApplyNewValue(string newValue)
        {
            if (Target != null)
                Target.ApplyAsset(newValue);
        }
    }
}
