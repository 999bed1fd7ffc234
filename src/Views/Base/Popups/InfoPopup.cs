using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Depository;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups
{
    /// <summary>
    /// Popup bound to InfoPopupContext, shown by its popup type.
    /// </summary>
    public class InfoPopup : Popup<InfoPopupContext>
    {
        public override PopupType Type
        {
            get { return PopupType.InfoPopup; }
        }
    }
}
