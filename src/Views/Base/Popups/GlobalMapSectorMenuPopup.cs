using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.GlobalMapMenu;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups
{
    /// <summary>
    /// Popup bound to GlobalMapSectorMenuContext, shown as PopupType.GlobalMapSectorMenuPopup.
    /// </summary>
    public class GlobalMapSectorMenuPopup : Popup<GlobalMapSectorMenuContext>
    {
        public override PopupType Type
        {
            get { return PopupType.GlobalMapSectorMenuPopup; }
        }
    }
}
