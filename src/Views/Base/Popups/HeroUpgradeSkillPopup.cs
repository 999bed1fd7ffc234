using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Popups;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups
{
    /// <summary>
    /// Popup bound to HeroUpgradeSkillPopupContext, shown by its popup type.
    /// </summary>
    public class HeroUpgradeSkillPopup : Popup<HeroUpgradeSkillPopupContext>
    {
        public override PopupType Type
        {
            get { return PopupType.HeroUpgradeSkillPopup; }
        }
    }
}
