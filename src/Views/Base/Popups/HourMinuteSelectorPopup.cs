using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Popups;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups
{
    /// <summary>
    /// Popup bound to DateTimeSelectorContext, shown as PopupType.HourMinuteSelectorPopup.
    /// </summary>
    public class HourMinuteSelectorPopup : Popup<DateTimeSelectorContext>
    {
        public override PopupType Type
        {
            get { return PopupType.HourMinuteSelectorPopup; }
        }
    }
}
