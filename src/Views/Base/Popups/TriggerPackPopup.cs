using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Bank;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups
{
    /// <summary>
    /// Popup bound to TriggerPackPopupContext, shown by its popup type.
    /// </summary>
    public class TriggerPackPopup : Popup<TriggerPackPopupContext>
    {
        public override PopupType Type
        {
            get { return PopupType.TriggerPackPopup; }
        }
    }
}
