using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.GlobalMapMenu;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups
{
    /// <summary>
    /// Popup bound to GlobalMapExtUnitMenuContext, shown as PopupType.GlobalMapExtUnitMenuPopup.
    /// </summary>
    public class GlobalMapExtUnitMenuPopup : Popup<GlobalMapExtUnitMenuContext>
    {
        public override PopupType Type
        {
            get { return PopupType.GlobalMapExtUnitMenuPopup; }
        }
    }
}
