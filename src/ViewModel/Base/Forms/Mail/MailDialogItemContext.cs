using Assets.Model.Base;
using Assets.ViewModel.Base.Forms.Embassy.Emblem;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Alliances.Notes;
using Assets.Model.Base.Gameplay.Messages.Data;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Popups;
using System.Linq;


namespace Assets.ViewModel.Base.Forms.Mail
{
    /// <summary>
    /// One inbox row: the latest message preview, unread flag, and either the player's or the
    /// alliance's name and emblem.
    /// </summary>
    public class MailDialogItemContext : MailBaseItemContext
    {
        private long? _allianceId;
        public readonly BoolProperty ActivateEditMode = new BoolProperty();
        public readonly FloatProperty Timer = new FloatProperty();
        public readonly StringProperty LastMsgTimeText = new StringProperty();
        public readonly StringProperty LastMessageText = new StringProperty();

        public readonly BoolProperty FromClan = new BoolProperty(false);

        public readonly AllianceEmblemContext AllianceEmblem = new AllianceEmblemContext();
        public readonly BoolProperty DialogHaveUnreadMessage = new BoolProperty(false);

        public MailDialogItemContext(MessageDialog dialog, bool editModeIsSet) : base(dialog.UserId)
        {
            // The game-world account (id 0) never enters edit mode, so it cannot be selected for
            // deletion.
            ActivateEditMode.Set(UserId != 0 ? editModeIsSet : false);

            if (dialog.Messages.Count > 0)
            {
                // The first message decides whether the row is an alliance dialog; its alliance id
                // is used to fetch the name and emblem asynchronously.
                var message = dialog.Messages[0];

                if (message.Body.TypeId == MessageTypeId.AllianceGlobalMessage && message.Body.AllianceId.HasValue)
                {
                    FromClan.Set(true);

                    _allianceId = message.Body.AllianceId.Value;
                    AppModel.AllianceNotes.Request(message.Body.AllianceId.Value, SetAllianceData);
                }
            }
            //set last message
            Message last = dialog.Messages.Last();
            string messageText = last.Body.Text;

            // Chat-ban notices have no stored text and are built from the ban end time and a
            // localized reason key.
            if (last.Body.TypeId == MessageTypeId.ChatBan && last.Body.BannedUntil != null)
            {
                messageText = Localizer.Instance.Localize("tools-mail_message_youAreBannedInChat",
                    Localizer.GetLocalDateTimeString(last.Body.BannedUntil.Value, false),
                    Localizer.Instance.Localize("controls-chat_moderation_reason_" + last.Body.BanReason));
            }

            DialogHaveUnreadMessage.Set(dialog.UnreadCount > 0);

            LastMessageText.Set(messageText);
            LastMsgTimeText.Set(Localizer.GetLocalDateTimeString(last.Body.Time, true));
        }

        private void SetAllianceData(AllianceNote allianceNote)
        {
            PlayerName.Set(allianceNote.Name);
            AllianceEmblem.Set(allianceNote);
        }

        public void OnEditModeChanged(bool editMode)
        {
            // Rows for the game-world account and alliances ignore edit mode.
            if (UserId == 0 || FromClan.Value) return;

            ActivateEditMode.Set(editMode);
        }

        public void OnShowDetailsCallback()
        {
            if (FromClan.Value)
                AppViewModel.Forms.Open(FormType.MailDialogForm, new MailDialogFormContext.State {AllianceId = _allianceId});
            else
                AppViewModel.Forms.Open(FormType.MailDialogForm, new MailDialogFormContext.State {DialogUserId = UserId});
        }

        /// <summary>
        ///     Removes dialog.
        /// </summary>
        public void OnDialogDeleteClick()
        {
            // The game-world account's dialog cannot be deleted.
            if (UserId == 0)
                return;

            AppViewModel.Dialogs.OpenMessageBox(
                Localizer.Instance.Localize("forms-formMessages_deleteDialogQuestion"),
                DialogResult.Ok | DialogResult.Cancel, true, result =>
                {
                    if (result == DialogResult.Ok)
                    {
                        using (var user = AppModel.EditUser())
                        {
                            user.Messages.RemoveDialog(UserId);
                        }
                    }
                });
        }
    }
}
