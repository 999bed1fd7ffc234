using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Popups;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups
{
    /// <summary>
    /// Popup bound to OccupationMenuContext, shown as PopupType.OccupationPopup.
    /// </summary>
    public class OccupationPopup : Popup<OccupationMenuContext>
    {
        public override PopupType Type
        {
            get { return PopupType.OccupationPopup; }
        }
    }
}
