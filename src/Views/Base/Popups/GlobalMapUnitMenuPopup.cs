using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.GlobalMapMenu;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups
{
    /// <summary>
    /// Popup bound to GlobalMapUnitMenuContext, shown as PopupType.GlobalMapUnitMenuPopup.
    /// </summary>
    public class GlobalMapUnitMenuPopup : Popup<GlobalMapUnitMenuContext>
    {
        public override PopupType Type
        {
            get { return PopupType.GlobalMapUnitMenuPopup; }
        }
    }
}
