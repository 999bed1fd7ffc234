using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Popups.Hero;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups
{
    /// <summary>
    /// Popup bound to MergeMaterialsPopupContext, shown by its popup type.
    /// </summary>
    public class MergeMaterialsPopup : Popup<MergeMaterialsPopupContext>
    {
        public override PopupType Type
        {
            get { return PopupType.MergeMaterialsPopup; }
        }
    }
}
