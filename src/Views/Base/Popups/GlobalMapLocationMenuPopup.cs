/*
 * Ties the generic Popup base to GlobalMapLocationMenuContext and gives the popup one fixed
 * PopupType value.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.GlobalMapMenu;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups
{
    /// <summary>
    /// Popup bound to GlobalMapLocationMenuContext, shown as PopupType.GlobalMapLocationMenuPopup.
    /// </summary>
    public class GlobalMapLocationMenuPopup : Popup<GlobalMapLocationMenuContext>
    {
        /// <summary>
        /// Each instance reports the same PopupType, because the getter returns a constant.
        /// </summary>
        public override PopupType Type
        {
            get { return PopupType.GlobalMapLocationMenuPopup; }
        }
    }
}
