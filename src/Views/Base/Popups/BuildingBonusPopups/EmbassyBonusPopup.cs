/*
 * Popup over the shared BonusesPopupContext, set apart from the other bonus popups only by
 * PopupType.EmbassyBonusPopup.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Popups;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups.BuildingBonusPopups
{
    public class EmbassyBonusPopup : Popup<BonusesPopupContext>
    {
        public override PopupType Type
        {
            get { return PopupType.EmbassyBonusPopup; }
        }
    }
}
