/*
 * Fills the news tab from the user's global messages on each refresh. No change event is
 * subscribed, and a null message list leaves the current items untouched.
 */
using Assets.Model.Base.Gameplay.Messages.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using AppModel = Assets.Model.Base.AppModel;

namespace Assets.ViewModel.Base.Forms.Mail
{
    public class MailNewsTabContext : RefreshableContext
    {
        public readonly Collection<MailNewsItemContext> newsItems = new Collection<MailNewsItemContext>();

        public MailNewsTabContext()
        {
        }

        protected override void Subscribe(Model.Base.Gameplay.UserReadContext user)
        {
        }

        protected override void Refresh(Model.Base.Gameplay.UserReadContext user)
        {
            var messages = user.Messages.GlobalMessages;
            if (messages == null)
            {
                return;
            }

            // The messages are handed to the collection directly; its items are
            // MailNewsItemContext, which accepts a GlobalMessage through ISettableContext.
            newsItems.Set(messages);
        }

        protected override void RefreshOnNormalized(Model.Base.Gameplay.UserReadContext user)
        {
        }
    }
}
