using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Popups;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups
{
    /// <summary>
    /// Popup bound to LoyaltyPopupContext, shown by its popup type.
    /// </summary>
    public class LoyaltyPopup : Popup<LoyaltyPopupContext>
    {
        public override PopupType Type
        {
            get { return PopupType.LoyaltyPopup; }
        }
    }
}
