using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Popups.Hero;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups
{
    /// <summary>
    /// Popup bound to HeroLevelUpContext, shown as PopupType.HeroLevelUpPopup.
    /// </summary>
    public class HeroLevelUpPopup : Popup<HeroLevelUpContext>
    {
        public override PopupType Type
        {
            get { return PopupType.HeroLevelUpPopup; }
        }
    }
}
