/*
 * Modal popup view over an AlertPopupContext; it reports PopupType.AlertPopup and answers cancel
 * by calling CancelAlert.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Popups;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups
{
    public class AlertPopup : ModalPopup<AlertPopupContext>
    {
        public override PopupType Type
        {
            get { return PopupType.AlertPopup; }
        }

        protected override void OnTryCancel()
        {
            Context.CancelAlert();
        }
    }
}
