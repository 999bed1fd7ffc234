using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Popups;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups
{
    /// <summary>
    /// Popup bound to ShortBuildingInfoPopupContext, shown by its popup type.
    /// </summary>
    public class ShortBuildingInfoPopup : Popup<ShortBuildingInfoPopupContext>
    {
        public override PopupType Type
        {
            get { return PopupType.ShortBuildingInfoPopup; }
        }
    }
}
