using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.GlobalMapMenu;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups
{
    /// <summary>
    /// Popup bound to GlobalMapEmitterMenuContext, shown as PopupType.GlobalMapEmitterMenuPopup.
    /// </summary>
    public class GlobalMapEmitterMenuPopup : Popup<GlobalMapEmitterMenuContext>
    {
        public override PopupType Type
        {
            get { return PopupType.GlobalMapEmitterMenuPopup; }
        }
    }
}
