using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Popups;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups
{
    /// <summary>
    /// Popup bound to MonsterInteractionPopupContext, shown by its popup type.
    /// </summary>
    public class MonsterInteractionPopup : Popup<MonsterInteractionPopupContext>
    {
        public override PopupType Type
        {
            get { return PopupType.MonsterInteractionPopup; }
        }
    }
}
