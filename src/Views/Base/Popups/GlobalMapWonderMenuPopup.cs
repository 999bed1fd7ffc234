using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.GlobalMapMenu;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups
{
    /// <summary>
    /// Popup bound to GlobalMapWonderMenuContext, shown as PopupType.GlobalMapWonderMenuPopup.
    /// </summary>
    public class GlobalMapWonderMenuPopup : Popup<GlobalMapWonderMenuContext>
    {
        public override PopupType Type
        {
            get { return PopupType.GlobalMapWonderMenuPopup; }
        }
    }
}
