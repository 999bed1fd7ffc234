using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.GlobalMission;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups
{
    /// <summary>
    /// Popup bound to GMBonusPopupContext, shown by its popup type.
    /// </summary>
    public class GMBonusPopup : Popup<GMBonusPopupContext>
    {
        public override PopupType Type
        {
            get { return PopupType.GMBonusPopup; }
        }
    }
}
