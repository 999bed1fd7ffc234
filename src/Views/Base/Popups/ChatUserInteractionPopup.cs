using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Chat;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups
{
    /// <summary>
    /// Popup bound to ChatUserInteractionPopupContext, shown by its popup type.
    /// </summary>
    public class ChatUserInteractionPopup : Popup<ChatUserInteractionPopupContext>
    {
        public override PopupType Type
        {
            get { return PopupType.ChatUserInteractionPopup; }
        }
    }
}
