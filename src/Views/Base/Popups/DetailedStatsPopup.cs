using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Popups;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups
{
    /// <summary>
    /// Popup bound to DetailedStatsPopupContext, shown by its popup type.
    /// </summary>
    public class DetailedStatsPopup : Popup<DetailedStatsPopupContext>
    {
        public override PopupType Type
        {
            get { return PopupType.DetailedStatsPopup; }
        }
    }
}
