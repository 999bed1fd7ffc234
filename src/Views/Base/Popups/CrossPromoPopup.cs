using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Popups;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups
{
    /// <summary>
    /// Popup bound to CrossPromoPopupContext, shown by its popup type.
    /// </summary>
    public class CrossPromoPopup : Popup<CrossPromoPopupContext>
    {
        public override PopupType Type
        {
            get { return PopupType.CrossPromoPopup; }
        }
    }
}
