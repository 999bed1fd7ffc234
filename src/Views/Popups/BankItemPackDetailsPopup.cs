/*
 * Declares the bank item pack details popup, a Popup whose data comes from
 * BankItemPackDetailsContext.
 */
using Assets.Views.Base.Common;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Bank;

namespace Assets.Views.Popups
{
    public class BankItemPackDetailsPopup : Popup<BankItemPackDetailsContext>
    {
        /// <summary>
        /// Overrides Type so this popup always reports PopupType.BankItemPackDetailsPopup.
        /// </summary>
        public override PopupType Type
        {
            get
            {
                return PopupType.BankItemPackDetailsPopup;
            }
        }
    }
}
