using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Popups;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups
{
    /// <summary>
    /// Popup bound to DrawingsPopupContext, shown by its popup type.
    /// </summary>
    public class DrawingsPopup : Popup<DrawingsPopupContext>
    {
        public override PopupType Type
        {
            get { return PopupType.DrawingsPopup; }
        }
    }
}
