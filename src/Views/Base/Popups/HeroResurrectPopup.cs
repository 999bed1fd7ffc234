using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Popups;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups
{
    /// <summary>
    /// Popup bound to HeroResurrectPopupContext, shown by its popup type.
    /// </summary>
    public class HeroResurrectPopup : Popup<HeroResurrectPopupContext>
    {
        public override PopupType Type
        {
            get { return PopupType.HeroResurrectPopup; }
        }
    }
}
