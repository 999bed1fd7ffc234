/*
 * Shares its context type with TriggerPackPopup; the PopupType each class reports is the only
 * difference between the two.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Bank;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups
{
    /// <summary>
    /// Popup bound to TriggerPackPopupContext, shown as PopupType.TriggerPackBankItemDetailsPopup.
    /// </summary>
    public class TriggerPackBankItemDetailsPopup : Popup<TriggerPackPopupContext>
    {
        public override PopupType Type
        {
            get { return PopupType.TriggerPackBankItemDetailsPopup; }
        }
    }
}
