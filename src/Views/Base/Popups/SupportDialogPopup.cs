/*
 * Declares the support dialog popup, a Popup whose data comes from SupportDialogPopupContext.
 */
using Assets.Views.Base.Common;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Popups;

namespace Assets.Views.Base.Popups
{
    public class SupportDialogPopup : Popup<SupportDialogPopupContext>
    {
        /// <summary>
        /// Overrides Type so this popup always reports PopupType.SupportDialogPopup.
        /// </summary>
        public override PopupType Type
        {
            get
            {
                return PopupType.SupportDialogPopup;
            }
        }
    }
}
