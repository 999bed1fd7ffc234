using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Popups;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups
{
    /// <summary>
    /// Popup bound to HeroGetMaterialsPopupContext, shown by its popup type.
    /// </summary>
    public class HeroGetMaterialsPopup : Popup<HeroGetMaterialsPopupContext>
    {
        public override PopupType Type
        {
            get { return PopupType.HeroGetMaterialsPopup; }
        }
    }
}
