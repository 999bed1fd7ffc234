/*
 * Lists black-listed users and rebuilds the rows whenever the black list changes.
 */
using System.Linq;
using Assets.Model.Base.Gameplay;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.Mail
{
    public class MailBlackListTabContext : RefreshableContext
    {
        public readonly Collection<MailBlackListItemContext> BlackListItems = new Collection<MailBlackListItemContext>();

        public MailBlackListTabContext() { }
        
        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(user.Messages.OnBlackListChanged);
        }
        
        protected override void Refresh(UserReadContext user)
        {
            // Emptying the collection first means each refresh builds new rows, and each new row
            // requests its user's note again.
            BlackListItems.Set(null);
           
            var users = user.Messages.BlackList.ToList();
            BlackListItems.Set(users, userId => new MailBlackListItemContext(userId));
        }

        /// <summary>
        /// Overridden with an empty body, so this call does not rebuild the list.
        /// </summary>
        protected override void RefreshOnNormalized(UserReadContext user) {}
    }
}
