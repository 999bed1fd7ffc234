/*
 * Popup view over a BankItemsPackPopupContext whose one member reports
 * PopupType.BankItemsPackPopup.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Bank;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups
{
    public class BankItemsPackPopup : Popup<BankItemsPackPopupContext>
    {
        public override PopupType Type
        {
            get { return PopupType.BankItemsPackPopup; }
        }
    }
}
