using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.SelectAvatar;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups
{
    /// <summary>
    /// Popup bound to SelectAvatarContext, shown as PopupType.SelectAvatarPopup.
    /// </summary>
    public class SelectAvatarPopup : Popup<SelectAvatarContext>
    {
        public override PopupType Type
        {
            get { return PopupType.SelectAvatarPopup; }
        }
    }
}
