/*
 * Popup view over an AllianceAchievementInfoPopupContext whose only own member reports
 * PopupType.AllianceAchievementInfoPopup.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Clans;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups
{
    public class AllianceAchievementInfoPopup : Popup<AllianceAchievementInfoPopupContext>
    {
        public override PopupType Type
        {
            get { return PopupType.AllianceAchievementInfoPopup; }
        }
    }
}
