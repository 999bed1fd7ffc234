/*
 * Contact row that can open a mail dialog with its user.
 */
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.Mail
{
    public class MailContactItemContext : MailBookmarkedItemContext
    {
        public readonly BoolProperty CanSendMessage = new BoolProperty(true);

        public MailContactItemContext(long userId) : base(userId) 
        {
            using (var user = AppModel.ReadUserOrUseCurrent())
            {
                var blackList = user.Messages.BlackList;
                // Checked once at construction against the black list, so the flag changes only
                // when the row is rebuilt.
                CanSendMessage.Set(!blackList.Contains(UserId));
            }
        }

        public void OpenDialogForm()
        {
            AppViewModel.Forms.Open(FormType.MailDialogForm, new MailDialogFormContext.State{ DialogUserId = UserId });
        }
    }
}
