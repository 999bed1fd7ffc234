/*
 * Popup view over an AllianceChangeRankPopupContext whose only own member reports
 * PopupType.AllianceChangeRankPopup.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Clans;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups
{
    public class AllianceChangeRankPopup : Popup<AllianceChangeRankPopupContext>
    {
        public override PopupType Type
        {
            get { return PopupType.AllianceChangeRankPopup; }
        }
    }
}
