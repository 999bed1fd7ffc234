using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Popups;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups
{
    /// <summary>
    /// Popup bound to HeroRestoreSkillsPopupContext, shown by its popup type.
    /// </summary>
    public class HeroRestoreSkillsPopup : Popup<HeroRestoreSkillsPopupContext>
    {
        public override PopupType Type
        {
            get { return PopupType.HeroRestoreSkillsPopup; }
        }
    }
}
