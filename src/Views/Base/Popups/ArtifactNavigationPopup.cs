/*
 * Internal popup view over an ArtifactNavigationContext, adding only the
 * PopupType.ArtifactNavigationPopup type.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Popups;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups
{
    internal class ArtifactNavigationPopup : Popup<ArtifactNavigationContext>
    {
        public override PopupType Type
        {
            get { return PopupType.ArtifactNavigationPopup; }
        }
    }
}
