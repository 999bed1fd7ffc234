/*
 * Declares the bonuses popup, bound to a BonusesPopupContext and reporting PopupType.BonusesPopup
 * as its type.
 */
using Assets.ViewModel.Base.Popups;
using Assets.Views.Base.Common;
using Assets.ViewModel.Base;

namespace Assets.Views.Popups
{
    public class BonusesPopup : Popup<BonusesPopupContext>
    {
        public override PopupType Type
        {
            get { return PopupType.BonusesPopup; }
        }
    }
}
