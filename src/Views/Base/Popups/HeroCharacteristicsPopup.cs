using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Popups;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups
{
    /// <summary>
    /// Popup bound to HeroCharacteristicsPopupContext, shown by its popup type.
    /// </summary>
    internal class HeroCharacteristicsPopup : Popup<HeroCharacteristicsPopupContext>
    {
        public override PopupType Type
        {
            get { return PopupType.HeroCharacteristicsPopup; }
        }
    }
}
