using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Popups;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups
{
    /// <summary>
    /// Popup bound to DateTimeSelectorContext, shown as PopupType.DayHourSelectorPopup.
    /// </summary>
    public class DayHourSelectorPopup : Popup<DateTimeSelectorContext>
    {
        public override PopupType Type
        {
            get { return PopupType.DayHourSelectorPopup; }
        }
    }
}
