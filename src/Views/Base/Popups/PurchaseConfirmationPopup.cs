using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Popups;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups
{
    /// <summary>
    /// Popup bound to PurchaseConfirmationContext, shown as PopupType.PurchaseConfirmationPopup.
    /// </summary>
    public class PurchaseConfirmationPopup : Popup<PurchaseConfirmationContext>
    {
        public override PopupType Type
        {
            get { return PopupType.PurchaseConfirmationPopup; }
        }
    }
}
