/*
 * Adds nothing to the generic Popup base but the PopupType it reports, so everything it shows
 * comes from GlobalMapRaidLocationMenuContext through that base.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.GlobalMapMenu;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups
{
    /// <summary>
    /// Popup bound to GlobalMapRaidLocationMenuContext, shown as PopupType.GlobalMapRaidLocationMenuPopup.
    /// </summary>
    public class GlobalMapRaidLocationMenuPopup : Popup<GlobalMapRaidLocationMenuContext>
    {
        public override PopupType Type
        {
            get { return PopupType.GlobalMapRaidLocationMenuPopup; }
        }
    }
}
