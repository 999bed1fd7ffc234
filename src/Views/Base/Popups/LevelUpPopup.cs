using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Popups;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups
{
    /// <summary>
    /// Popup bound to LevelUpContext, shown as PopupType.LevelUpPopup.
    /// </summary>
    public class LevelUpPopup : Popup<LevelUpContext>
    {
        public override PopupType Type
        {
            get { return PopupType.LevelUpPopup; }
        }
    }
}
