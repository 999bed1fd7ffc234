/*
 * Drives a mail conversation screen that shows either a one-to-one dialog with another user or an
 * alliance's shared dialog, depending on whether State.AllianceId is set. On enable it finds the
 * matching dialog in the user's messages, sets the header and the permission flags, and builds one
 * message context per message, adding day separators. Subscribe hooks message changes and
 * normalized ticks; Refresh appends only the new tail of messages and marks the dialog read, while
 * RefreshOnNormalized updates the clock. Sending either broadcasts to the alliance ranks held in
 * _ranks or sends a private message, and clears the input on success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Alliances.Notes;
using Assets.Model.Base.Gameplay.Chat;
using Assets.Model.Base.Gameplay.Messages.Commands;
using Assets.Model.Base.Gameplay.Messages.Data;
using Assets.Model.Base.Gameplay.Quests.Completions;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.Clans;
using Assets.ViewModel.Base.Forms.Embassy.Emblem;
using Assets.ViewModel.Base.Common;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Popups;
using Assets.Model.Base.Gameplay.Users.Data;

namespace Assets.ViewModel.Base.Forms.Mail
{
    /// <summary>
    ///     A view model for "Mail for dialogue and alliance" form.
    /// </summary>
    public class MailDialogFormContext : FormContext<MailDialogFormContext.State>
    {
        /// <summary>
        ///     Dlg for which form will be shown.
        /// </summary>
        private MessageDialog _currentDialog;

        /// <summary>
        /// Ranks an alliance message is addressed to. Initialize fills it with nine ranks, the rank
        /// popup callback replaces the whole list, and sending converts it to ints.
        /// </summary>
        private List<AllianceMemberRankId> _ranks;

        public readonly MailBookmarkedItemContext InterlocutorInfo = new MailBookmarkedItemContext();
        public readonly BoolProperty CanInteract = new BoolProperty();
        public readonly Collection<MailDialogMessageContext> DialogMessages = new Collection<MailDialogMessageContext>();
        public readonly StringProperty MessageTextToSend = new StringProperty();
        /// <summary>
        /// True exactly when State.AllianceId is set, as decided in SetUi.
        /// </summary>
        public readonly BoolProperty ClanDialogMode = new BoolProperty(false);
        public readonly BoolProperty InputPanelEnabled = new BoolProperty(true);

        public readonly StringProperty AllianceName = new StringProperty();
        public readonly AllianceEmblemContext AllianceEmblem = new AllianceEmblemContext();

        /// <summary>
        /// Holds the local time string of the server's UTC clock; it is set only in
        /// RefreshOnNormalized.
        /// </summary>
        public readonly StringProperty CurrentTime = new StringProperty();

        /// <summary>
        /// Copied once from the feature flag in Initialize; OnExtendHistoryClick re-reads the live
        /// flag rather than this property.
        /// </summary>
        public readonly BoolProperty ExtendedHistoryEnabled = new BoolProperty();
        public readonly BoolProperty IsHistoryExtended = new BoolProperty();
        /// <summary>
        /// Incremented by one after each successful send, so every sent message produces a new
        /// value even though the number itself carries no other meaning.
        /// </summary>
        public readonly IntProperty MessageSentResetScrollRevision = new IntProperty();

        /// <summary>
        /// Base initialization runs first; after it, back navigation is enabled and the default
        /// recipient list holds every rank from Leader through Trainee.
        /// </summary>
        protected override void Initialize(UserReadContext user)
        {
            base.Initialize(user);
            CanGoBack.Set(true);

            ExtendedHistoryEnabled.Set(AppModel.Settings.Features.ExtendedHistoryEnabled);
            _ranks = new List<AllianceMemberRankId>
            {
                AllianceMemberRankId.Leader,
                AllianceMemberRankId.Deputy,
                AllianceMemberRankId.Procurator,
                AllianceMemberRankId.Elite,
                AllianceMemberRankId.Attacker,
                AllianceMemberRankId.Defender,
                AllianceMemberRankId.Staff,
                AllianceMemberRankId.Recruit,
                AllianceMemberRankId.Trainee
            };
        }

        /// <summary>
        /// SetCurrentDialog must run before FillDialog, because FillDialog only reads the
        /// _currentDialog field it sets; the first two steps share one read context.
        /// </summary>
        protected override void OnEnabled()
        {
            using (UserReadContext user = AppModel.ReadUser())
            {
                SetCurrentDialog(user);
                SetUi(user);
                FillDialog();
            }
        }

        /// <summary>
        /// Alliance dialogs are stored under a negative key made from both ids. For example, user
        /// 100 and alliance 7 give -100 - 7 = -107. If no dialog matches, _currentDialog stays null
        /// and Refresh retries the lookup later.
        /// </summary>
        private void SetCurrentDialog(UserReadContext user)
        {
            if (CurrentState.AllianceId != null)
            {
                _currentDialog = user.Messages.Dialogs.FirstOrDefault(
                    d => d.UserId == -AppModel.UserId - CurrentState.AllianceId.Value);
            }
            else
            {
                _currentDialog = user.Messages.Dialogs.FirstOrDefault(
                    d => d.UserId == CurrentState.DialogUserId);
            }
        }

        /// <summary>
        /// In alliance mode the alliance name and emblem arrive later through the SetAllianceData
        /// callback. Interaction needs membership in this very alliance and a rank at or below
        /// Procurator in the enum's order. A DialogUserId of 0 blocks interaction and attempts the
        /// OpenMail quest completion. With the default -1 and no alliance, neither branch runs and
        /// CanInteract keeps its previous value.
        /// </summary>
        private void SetUi(UserReadContext user)
        {
            ClanDialogMode.Set(CurrentState.AllianceId != null);
            if (CurrentState.AllianceId != null)
            {
                AppModel.AllianceNotes.Request((long) CurrentState.AllianceId, SetAllianceData);
                CanInteract.Set(user.Alliance.HasAlliance &&
                                user.Alliance.Id == CurrentState.AllianceId &&
                                user.Alliance.UserRankId != null && user.Alliance.UserRankId <= AllianceMemberRankId.Procurator);
            }
            else if (CurrentState.DialogUserId != -1)
            {
                InterlocutorInfo.SetUserId(CurrentState.DialogUserId);
                var hostileGameWorldAccount = CurrentState.DialogUserId == 0;
                CanInteract.Set(!hostileGameWorldAccount);
                if (hostileGameWorldAccount)
                    QuestCompletionByClient.TryComplete(user, QuestCompletionByClientCode.OpenMail);
            }
        }

        /// <summary>
        /// Callback for the alliance note request started in SetUi.
        /// </summary>
        private void SetAllianceData(AllianceNote allianceNote)
        {
            AllianceName.Set(allianceNote.Name);
            AllianceEmblem.Set(allianceNote);
        }

        /// <summary>
        /// Clears the collection and rebuilds it from the dialog's full message list. A null dialog
        /// leaves it empty.
        /// </summary>
        private void FillDialog()
        {
            DialogMessages.Set(null);

            if (_currentDialog != null)
            {
                var messages = _currentDialog.Messages;
                DateTime? date = null;
                foreach (Message msg in messages)
                {
                    // A message counts as the reader's own when its sender is the logged-in user.
                    var context = new MailDialogMessageContext(msg, msg.Body.UserIdFrom == AppModel.UserId,
                            msg.Body.AllianceId);

                    // A separator goes on the first message and on every message whose calendar
                    // date is later than the date of the last separator. Messages at 23:50 on one
                    // day and 00:10 on the next each get one; a later message on the same day gets
                    // none.
                    if (date == null || (date != null && msg.Body.Time.Date > ((DateTime) date).Date))
                    {
                        context.SetNewDay();
                        date = msg.Body.Time;
                    }

                    DialogMessages.Add(context);
                }
            }
        }

        /// <summary>
        /// Message changes and normalization are the two sources wired here for the refresh
        /// overrides below.
        /// </summary>
        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(user.Messages.OnMessagesChanged);
            Subscriber.EnableOnNormalized();
        }

        protected override void RefreshOnNormalized(UserReadContext user)
        {
            CurrentTime.Set(Localizer.GetLocalTimeString(AppModel.ServerTime.UtcNow));
        }

        /// <summary>
        /// The dialog may not exist yet when the form opens, for example before the first message.
        /// In that case each refresh repeats the lookup and rebuilds the list in full.
        /// </summary>
        protected override void Refresh(UserReadContext user)
        {
            if (_currentDialog == null)
            {
                SetCurrentDialog(user);
                FillDialog();
            }
            else
            {
                List<Message> messages = _currentDialog.Messages;
                // New messages are taken from the end of the list. With 12 messages and 10
                // contexts, count is 2 and GetRange(10, 2) supplies the two newest.
                if (messages.Count > DialogMessages.Count)
                {
                    int count = messages.Count - DialogMessages.Count;
                    List<Message> newMessages = messages.GetRange(messages.Count - count, count);
                    foreach (Message msg in newMessages)
                        DialogMessages.Add(new MailDialogMessageContext(msg, msg.Body.UserIdFrom == user.Id,
                                msg.Body.AllianceId));
                }
            }

            // Uses the same dialog key formula as SetCurrentDialog, so an alliance dialog is
            // marked read under its negative key.
            long dialogUserId = CurrentState.AllianceId != null
                ? -AppModel.UserId - (CurrentState.AllianceId.Value)
                : CurrentState.DialogUserId;
            // The edit context is opened only when there really are unread messages, so routine
            // refreshes stay read-only.
            if (_currentDialog != null && user.Messages.DialogHasUnreadMessages(dialogUserId))
            {
                using (UserEditContext editUser = AppModel.EditUser())
                    editUser.Messages.MarkDialogAsRead(dialogUserId);
            }

            RefreshIsHistoryExtended(user);
        }

        /// <summary>
        /// Overload for command callbacks, which have no read context at hand; it opens its own.
        /// </summary>
        private void RefreshIsHistoryExtended()
        {
            using (UserReadContext user = AppModel.ReadUser())
                RefreshIsHistoryExtended(user);
        }

        private void RefreshIsHistoryExtended(UserReadContext user)
        {
            // Only a positive DialogUserId qualifies, which excludes the default -1, the
            // game-world account 0 and alliance mode.
            IsHistoryExtended.Set(CurrentState.DialogUserId > 0 && user.Messages.IsInExtendedList(CurrentState.DialogUserId));
        }

        /// <summary>
        ///     Adds user to black list and opens common form.
        /// </summary>
        public void AddToBlackList()
        {
            // Without a loaded dialog the action is ignored and no confirmation box appears.
            if (_currentDialog == null)
                return;

            string question = Localizer.Instance.Localize("forms-formMessages_blackListQuestion");
            AppViewModel.Dialogs.OpenMessageBox(question, DialogResult.Ok | DialogResult.Cancel,
                    true, result =>
                    {
                        if (result == DialogResult.Ok)
                        {
                            // The command runs only after the player confirms with Ok; Cancel does
                            // nothing.
                            new MessageBlackListAddCmd(CurrentState.DialogUserId)
                                    .IfOk(sender =>
                                    {
                                        // Leaving the form and showing the notification both
                                        // depend on finding the user note, because the
                                        // notification text needs the user name.
                                        var userNote = AppModel.UserNotes[CurrentState.DialogUserId];
                                        if (userNote != null)
                                        {
                                            AppViewModel.Forms.OpenPrevious();
                                            AppModel.Notifications.PushLocalizedNotification(
                                                Localizer.Instance.Localize("notifications-mail-playerAddedToBlackList",
                                                    userNote.UserName),
                                                NotificationGroupId.Mail);
                                        }
                                    }).Execute();
                        }
                    });
        }

        /// <summary>
        /// Toggles whether the current interlocutor's history is kept in the extended list. The
        /// first two guards check the live feature flag and require a real user id.
        /// </summary>
        public void OnExtendHistoryClick()
        {
            if (!AppModel.Settings.Features.ExtendedHistoryEnabled)
                return;

            if (CurrentState.DialogUserId <= 0)
                return;

            if (IsHistoryExtended)
            {
                new MessagesExtendHistoryRemove(CurrentState.DialogUserId).IfOk(cmd =>
                {
                    RefreshIsHistoryExtended();
                    AppViewModel.Dialogs.OpenMessageBox(
                        Localizer.Instance.Localize("notifications-mail-playerHistoryUnextended"), DialogResult.Ok);
                }).Execute();
            }
            else
            {
                // The capacity check happens locally before the add command is sent, so a full
                // list shows the limit message and no command goes out.
                using (UserReadContext user = AppModel.ReadUser())
                    if (!user.Messages.CanAddToExtendedList())
                    {
                        AppViewModel.Dialogs.OpenMessageBox(
                            Localizer.Instance.Localize("model-logic-errorManager-extendedHistoryUsersLimitReached"),
                            DialogResult.Ok);
                        return;
                    }

                new MessageExtendHistoryAdd(CurrentState.DialogUserId).IfOk(
                    cmd =>
                    {
                        // The flag is re-read from the model rather than flipped locally, so it
                        // matches whatever state the command produced.
                        RefreshIsHistoryExtended();
                        AppViewModel.Dialogs.OpenMessageBox(
                            Localizer.Instance.Localize("notifications-mail-playerHistoryExtended"), DialogResult.Ok);
                    }).Execute();
            }
        }

        public void OnSendMessageClick()
        {
            // The text is trimmed and extra empty lines are removed; if nothing remains, sending
            // is skipped and the input is left as it was.
            if (MessageTextToSend == null || MessageTextToSend.Value == null)
                return;
            string nm = MessageTextToSend.Value.Trim();
            nm = StringUtils.RemoveExtraEmptyLines(nm);
            if (string.IsNullOrEmpty(nm)) return;

            if (CurrentState.AllianceId != null)
            {
                // Leader and Deputy are always added back to the recipients, even if the rank
                // popup deselected them, and they stay in _ranks afterwards.
                if (!_ranks.Contains(AllianceMemberRankId.Leader))
                {
                    _ranks.Add(AllianceMemberRankId.Leader);
                }

                if (!_ranks.Contains(AllianceMemberRankId.Deputy))
                {
                    _ranks.Add(AllianceMemberRankId.Deputy);
                }

                using (var user = AppModel.ReadUser())
                {
                    if (user.Alliance != null &&
                        user.Alliance.Message != null)
                    {
                        // Daily caps are checked before sending. With a leader limit of 3 and 3
                        // messages already sent, a leader is blocked with a notification; deputies
                        // have their own counter and limit.
                        if (user.Alliance.HasAlliance &&
                            user.Alliance.IsAllianceLead &&
                            user.Alliance.Message.LeaderDailyMessagesSent >= StaticData.Current.AllianceData.LeaderMessagesDailyLimit)
                        {
                            AppModel.Notifications.Push("model-logic-errorManager-allianceLeaderMessagesDailyLimitReached", NotificationGroupId.None);
                            return;
                        }

                        if (user.Alliance.HasAlliance &&
                            user.Alliance.UserRankId == AllianceMemberRankId.Deputy &&
                            user.Alliance.Message.DeputiesDailyMessagesSent >= StaticData.Current.AllianceData.DeputyMessagesDailyLimit)
                        {
                            AppModel.Notifications.Push(
                                "model-logic-errorManager-allianceDeputiesMessagesDailyLimitReached", NotificationGroupId.None);
                            return;
                        }
                    }
                }

                // On success the input is cleared and the scroll revision is bumped. On failure
                // the text stays in place for a retry.
                new SendAllianceMessageCmd(nm, _ranks.Select(rank => (int)rank).ToList())
                    .IfOk(m =>
                    {
                        MessageTextToSend.Set(string.Empty);
                        MessageSentResetScrollRevision.Set(MessageSentResetScrollRevision.Value + 1);
                    }).Execute();
            }
            else
            {
                // A private message is built locally: the current user is the sender, DialogUserId
                // is the recipient, the body carries the cleaned text and the server's UTC time,
                // and the header carries the user's current revision.
                var message = new Message();
                using (UserReadContext user = AppModel.ReadUser())
                {
                    message.Header = new MessageHeader
                                         {
                                             Id = user.Id,
                                             IsRead = false,
                                             RefUserId = null,
                                             Revision = user.Revision
                                         };
                    message.Body = new MessageBody
                                       {
                                           TypeId = MessageTypeId.UserMessage,
                                           AllianceId = null,
                                           DrawingPart = null,
                                           TechnologyId = null,
                                           TechnologyLevel = null,
                                           Text = nm,  
                                           Time = AppModel.ServerTime.UtcNow,
                                           UserIdFrom = user.Id,
                                           UserIdTo = CurrentState.DialogUserId
                                       };
                }

                new MessageSendCmd(message)
                    .IfOk(m =>
                              {
                                  MessageTextToSend.Set(string.Empty);
                                  MessageSentResetScrollRevision.Set(MessageSentResetScrollRevision.Value + 1);
                              }).Execute();
            }
        }

        /// <summary>
        /// Opens the rank picker with the current recipient list. The academy flag is true only
        /// when the user has an alliance with academy data whose AcademyEnabled is set.
        /// </summary>
        public void ChooseRanks()
        {
            bool academyEnabled = false;
            using (var user = AppModel.ReadUser())
            {
                if (user.Alliance != null &&
                    user.Alliance.HasAlliance &&
                    user.Alliance.Academy != null)
                {
                    academyEnabled = user.Alliance.Academy.AcademyEnabled;
                }
            }

            AppViewModel.OverlayForms.Open(PopupType.AllianceChangeRankPopup, new AllianceChangeRankPopupContext.State
                                                                                  {
                                                                                      RankIds = _ranks,
                                                                                      ShouldReturnSelected = true,
                                                                                      Callback = ProcessChosenRanks,
                                                                                      AcademyEnabled = academyEnabled
                                                                                  });

        }
        /// <summary>
        /// Replaces the recipient list with the popup's selection. Leader and Deputy are restored
        /// at send time.
        /// </summary>
        private void ProcessChosenRanks(List<AllianceMemberRankId> rankIds)
        {
            _ranks = rankIds;
        }

        /// <summary>
        /// Form input. A non-null AllianceId selects alliance mode, in which DialogUserId is not
        /// used to find the dialog.
        /// </summary>
        public class State
        {
            public long? AllianceId;
            /// <summary>
            /// -1 means no user dialog; 0 is treated in SetUi as the game-world account that cannot
            /// be answered.
            /// </summary>
            public long DialogUserId = -1;
        }
    }
}
