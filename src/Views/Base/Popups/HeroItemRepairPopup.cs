using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Popups;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups
{
    /// <summary>
    /// Popup bound to HeroItemRepairPopupContext, shown by its popup type.
    /// </summary>
    internal class HeroItemRepairPopup : Popup<HeroItemRepairPopupContext>
    {
        public override PopupType Type
        {
            get { return PopupType.HeroItemRepairPopup; }
        }
    }
}
