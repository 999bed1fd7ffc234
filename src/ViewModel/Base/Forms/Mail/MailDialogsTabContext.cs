/*
 * Lists the user's mail dialogs, skips any whose UserId is on the black list, and subscribes to
 * the messages' change event so the list is rebuilt on refresh. An edit-mode flag is kept here and
 * given to every item. Existing items get it when the flag is toggled, and new items get it when
 * the list is rebuilt.
 */
using System.Linq;
using Assets.Model.Base.Gameplay.Messages.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using AppModel = Assets.Model.Base.AppModel;

namespace Assets.ViewModel.Base.Forms.Mail
{
    public class MailDialogsTabContext : RefreshableContext
    {
        public readonly Collection<MailDialogItemContext> MailDialogItems = new Collection<MailDialogItemContext>();

        private bool _editModeIsSet;

        public MailDialogsTabContext()
        {
        }

        protected override void Subscribe(Model.Base.Gameplay.UserReadContext user)
        {
            Subscriber.Enable(user.Messages.OnMessagesChanged);
        }

        protected override void Refresh(Model.Base.Gameplay.UserReadContext user)
        {
            MailDialogItems.Set(null);
            var blackList = user.Messages.BlackList;
            var altDialogsList = user.Messages.Dialogs.Where(d => !blackList.Contains(d.UserId)).ToList();

            // Each rebuilt item receives the current edit mode, so items created after a toggle
            // match the others.
            MailDialogItems.Set(altDialogsList, dialog => new MailDialogItemContext(dialog, _editModeIsSet));
        }

        protected override void RefreshOnNormalized(Model.Base.Gameplay.UserReadContext user)
        {
        }

        public void OnEditModeActivationClick()
        {
            // The flag is toggled first, and the new value is then broadcast to the items already
            // in the list.
            _editModeIsSet = !_editModeIsSet;

            foreach (var mailDialogItem in MailDialogItems)
            {
                mailDialogItem.OnEditModeChanged(_editModeIsSet);
            }
        }
    }
}
