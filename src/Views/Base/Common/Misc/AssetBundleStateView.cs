/*
 * Builds the development warning text: the bundle that AppView.Bundles is loading with its
 * progress on a new line, or a no-bundles message.
 */
using UnityEngine;

namespace Assets.Views.Base.Common.Misc
{
    public class AssetBundleStateView : DevelopmentWarningMessageControl
    {
        protected override string GetWarningString()
        {
            return (AppView.Bundles == null || string.IsNullOrEmpty(AppView.Bundles.CurrentLoadingBundle)) ?
                   "No bundles loading" :
                   string.Format("Loading: {0},{1}progress = {2}", AppView.Bundles.CurrentLoadingBundle, System.Environment.NewLine, AppView.Bundles.CurrentProgress);
        }
    }

}
