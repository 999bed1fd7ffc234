using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Popups;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups
{
    /// <summary>
    /// Popup bound to ChatNonUserInteractionPopupContext, shown by its popup type.
    /// </summary>
    public class ChatNonUserInteractionPopup : Popup<ChatNonUserInteractionPopupContext>
    {
        public override PopupType Type
        {
            get { return PopupType.ChatNonUserInteractionPopup; }
        }
    }
}
