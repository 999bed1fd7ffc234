/*
 * Keeps the trade adviser tab's list current. It subscribes to message changes and rebuilds
 * Reports from all trade reports, passing the user to the collection setter as well.
 */
using Assets.Model.Base.Common.Misc;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.Advisers.AdvisersReportsItems;
using Assets.Model.Base.Gameplay;

namespace Assets.ViewModel.Base.Forms.Advisers
{
    public class TradeReportsTabContext : BaseReportsTabContext<TradeReportItemContext>
    {
        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(user.Messages.OnMessagesChanged);
        }

        protected override void Refresh(UserReadContext user)
        {
            CollectionUtils.Set<TradeReportItemContext, Model.Base.Gameplay.Messages.Data.Message>(Reports, user, MailHelper.GetTradeReports(user, MailHelper.TradeReportsTypes.All));
        }
    }
}
