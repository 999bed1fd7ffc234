/*
 * Popup view over an ArtifactBuySlotContext whose only own member reports
 * PopupType.ArtifactBuySlotPopup.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.TDR.Popups;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups
{
    public class ArtifactBuySlotPopup : Popup<ArtifactBuySlotContext>
    {
        public override PopupType Type
        {
            get { return PopupType.ArtifactBuySlotPopup; }
        }
    }
}
