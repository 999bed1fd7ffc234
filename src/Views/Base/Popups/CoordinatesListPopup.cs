using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Popups;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups
{
    /// <summary>
    /// Popup bound to CoordinatesListPopupContext, shown by its popup type.
    /// </summary>
    public class CoordinatesListPopup : Popup<CoordinatesListPopupContext>
    {
        public override PopupType Type
        {
            get { return PopupType.CoordinatesListPopup; }
        }
    }
}
