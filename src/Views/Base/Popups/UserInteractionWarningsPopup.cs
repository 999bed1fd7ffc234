using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Popups;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups
{
    /// <summary>
    /// Popup bound to UserInteractionWarningsPopupContext, shown by its popup type.
    /// </summary>
    public class UserInteractionWarningsPopup : Popup<UserInteractionWarningsPopupContext>
    {
        public override PopupType Type
        {
            get { return PopupType.UserInteractionWarningsPopup; }
        }
    }
}
