using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Popups;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups
{
    /// <summary>
    /// Popup bound to UserResourcesInfoPopupContext, shown by its popup type.
    /// </summary>
    public class UserResourcesInfoPopup : Popup<UserResourcesInfoPopupContext>
    {
        public override PopupType Type
        {
            get { return PopupType.UserResourcesInfoPopup; }
        }
    }
}
