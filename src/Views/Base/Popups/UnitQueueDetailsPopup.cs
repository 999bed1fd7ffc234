using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Popups;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups
{
    /// <summary>
    /// Popup bound to UnitQueueDetailsPopupContext, shown by its popup type.
    /// </summary>
    public class UnitQueueDetailsPopup : Popup<UnitQueueDetailsPopupContext>
    {
        public override PopupType Type
        {
            get { return PopupType.UnitQueueDetailsPopup; }
        }
    }
}
