using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Popups;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups
{
    /// <summary>
    /// Popup bound to HeroBuyOrUseEnergyOrExperiencePopupContext, shown by its popup type.
    /// </summary>
    internal class HeroBuyOrUseEnergyOrExperiencePopup : Popup<HeroBuyOrUseEnergyOrExperiencePopupContext>
    {
        public override PopupType Type
        {
            get { return PopupType.HeroBuyOrUseEnergyOrExperiencePopup; }
        }
    }
}
