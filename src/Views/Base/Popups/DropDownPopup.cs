using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Popups;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups
{
    /// <summary>
    /// Popup bound to DropDownPopupContext, shown by its popup type.
    /// </summary>
    public class DropDownPopup : Popup<DropDownPopupContext>
    {
        public override PopupType Type
        {
            get { return PopupType.DropDownPopup; }
        }
    }
}
