/*
 * Keeps the diplomacy adviser tab's report list in step with the user's mail. Subscribe enables
 * the messages-changed event on the shared Subscriber, and Refresh rebuilds Reports from the
 * Alliance-type diplomacy reports that MailHelper selects.
 */
using Assets.Model.Base.Common.Misc;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.Advisers.AdvisersReportsItems;
using Assets.Model.Base.Gameplay;

namespace Assets.ViewModel.Base.Forms.Advisers
{
    public class DiplomacyReportsTabContext : BaseReportsTabContext<DiplomacyReportItemContext>
    {
        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(user.Messages.OnMessagesChanged);
        }

        protected override void Refresh(UserReadContext user)
        {
            CollectionUtils.Set<DiplomacyReportItemContext, Model.Base.Gameplay.Messages.Data.Message>(Reports, MailHelper.GetDiplomacyReports(user, MailHelper.DiplomacyReportsTypes.Alliance));
        }
    }
}
