/*
 * Popup over the shared BonusesPopupContext, set apart from the other bonus popups only by
 * PopupType.ExtractorRigBonusPopup.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Popups;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups.BuildingBonusPopups
{
    public class ExtractorRigBonusPopup : Popup<BonusesPopupContext>
    {
        public override PopupType Type
        {
            get { return PopupType.ExtractorRigBonusPopup; }
        }
    }
}
