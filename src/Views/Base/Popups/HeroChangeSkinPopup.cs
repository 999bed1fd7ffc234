using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Popups;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups
{
    /// <summary>
    /// Popup bound to HeroChangeSkinPopupContext, shown by its popup type.
    /// </summary>
    public class HeroChangeSkinPopup : Popup<HeroChangeSkinPopupContext>
    {
        public override PopupType Type
        {
            get { return PopupType.HeroChangeSkinPopup; }
        }
    }
}
