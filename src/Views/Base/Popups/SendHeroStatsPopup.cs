using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Popups.Hero;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups
{
    /// <summary>
    /// Popup bound to SendHeroStatsContext, shown as PopupType.SendHeroStatsPopup.
    /// </summary>
    internal class SendHeroStatsPopup : Popup<SendHeroStatsContext>
    {
        public override PopupType Type
        {
            get { return PopupType.SendHeroStatsPopup; }
        }
    }
}
