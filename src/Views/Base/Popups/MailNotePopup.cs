using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Mail;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups
{
    /// <summary>
    /// Popup bound to MailNotePopupContext, shown by its popup type.
    /// </summary>
    public class MailNotePopup : Popup<MailNotePopupContext>
    {
        public override PopupType Type
        {
            get { return PopupType.MailNotePopup; }
        }
    }
}
