/*
 * Popup view sharing BankItemsPackPopupContext with BankItemsPackPopup, differing only by
 * PopupType.BankItemsPackAggressivePopup.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Bank;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups
{
    public class BankItemsPackAggressivePopup : Popup<BankItemsPackPopupContext>
    {
        public override PopupType Type
        {
            get { return PopupType.BankItemsPackAggressivePopup; }
        }
    }
}
