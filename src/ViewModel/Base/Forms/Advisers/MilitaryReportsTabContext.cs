/*
 * Fills the military adviser tab with military reports of one chosen type and re-reads them
 * whenever the user's messages change. After each rebuild it flags the entry at the top of the
 * list so the view can set it apart.
 */
using Assets.Model.Base.Common.Misc;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.Advisers.AdvisersReportsItems;
using Assets.Model.Base.Gameplay;

namespace Assets.ViewModel.Base.Forms.Advisers
{
    public class MilitaryReportsTabContext : BaseReportsTabContext<MilitaryReportItemContext>
    {
        /// <summary>
        /// Static, so one filter value is shared by every instance; Refresh reads it at call time,
        /// so a change only shows after the next refresh.
        /// </summary>
        public static MailHelper.MilitaryReportsTypes MilitaryType;

        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(user.Messages.OnMessagesChanged);
        }

        protected override void Refresh(UserReadContext user)
        {
            CollectionUtils.Set<MilitaryReportItemContext, Model.Base.Gameplay.Messages.Data.Message>(Reports, user, MailHelper.GetMilitaryReports(user, MilitaryType));

            // An empty result would make index 0 throw, so the flag is set only when at least one
            // report exists.
            if (Reports.Count > 0)
            {
                Reports[0].IsFirstItem.Set(true);
            }
        }
    }
}
