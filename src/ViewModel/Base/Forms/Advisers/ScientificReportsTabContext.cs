/*
 * Keeps the scientific adviser tab's list current. It subscribes to the user's message-change
 * event and, on each refresh, replaces Reports with every scientific report MailHelper returns,
 * using the All filter.
 */
using Assets.Model.Base.Common.Misc;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.Advisers.AdvisersReportsItems;
using Assets.Model.Base.Gameplay;

namespace Assets.ViewModel.Base.Forms.Advisers
{
    public class ScientificReportsTabContext : BaseReportsTabContext<ScientificReportItemContext>
    {
        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(user.Messages.OnMessagesChanged);
        }

        protected override void Refresh(UserReadContext user)
        {
            CollectionUtils.Set<ScientificReportItemContext, Model.Base.Gameplay.Messages.Data.Message>(Reports, MailHelper.GetScientificReports(user, MailHelper.ScientificReportsTypes.All));
        }
    }
}
