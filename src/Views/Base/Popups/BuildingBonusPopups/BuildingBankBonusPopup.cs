/*
 * Internal popup over the shared BonusesPopupContext, set apart from its siblings only by
 * PopupType.BuildingBankBonusPopup.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Popups;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups.BuildingBonusPopups
{
    internal class BuildingBankBonusPopup : Popup<BonusesPopupContext>
    {
        public override PopupType Type
        {
            get { return PopupType.BuildingBankBonusPopup; }
        }
    }
}
