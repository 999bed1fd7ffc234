/*
 * Popup view over a BoostContext whose only own member reports PopupType.BoostPopup.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Boost;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups
{
    public class BoostPopup : Popup<BoostContext>
    {
        public override PopupType Type
        {
            get { return PopupType.BoostPopup; }
        }
    }
}
