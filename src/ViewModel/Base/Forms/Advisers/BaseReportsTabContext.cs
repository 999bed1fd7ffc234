/*
 * Holds the report items of one adviser tab and applies edit mode, read and delete operations to
 * all of them at once. ReadAll and DeleteAll both set each item's IsRead locally and push the
 * change to the user's messages model through a single edit context.
 */
using Assets.Model.Base;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.Advisers.AdvisersReportsItems;

namespace Assets.ViewModel.Base.Forms.Advisers
{
    public abstract class BaseReportsTabContext<T> : RefreshableContext where T : BaseReportContext
    {
        public readonly Collection<T> Reports = new Collection<T>();

        protected BaseReportsTabContext()
        {
        }

        public void UpdateEditMode()
        {
            foreach (T t in Reports)
            {
                t.UpdateEditMode();
            }
        }

        public void ReadAll()
        {
            // Ids are gathered first so the model is edited once for the whole list. With no
            // reports, the edit context is never opened.
            var messageIds = new System.Collections.Generic.List<long>();
            foreach (var t in Reports)
            {
                messageIds.Add(t.MessageId.Value);
                t.IsRead.Set(true);
            }
            if (messageIds.Count == 0)
            {
                return;
            }
            using (var user = AppModel.EditUser())
            {
                user.Messages.MarkMessagesAsRead(messageIds);
            }
        }

        public void DeleteAll()
        {
            using (var user = AppModel.EditUser())
            {
                // Messages are removed one by one inside a single edit context, and the items
                // themselves remain in Reports.
                foreach (var t in Reports)
                {
                    user.Messages.RemoveMessage(t.MessageId.Value);
                    t.IsRead.Set(true);
                }
            }
        }
    }
}
