/*
 * Keeps the player's mail model: it adds locally built messages, removes them, marks them read,
 * and regroups user and alliance messages into one dialog per correspondent. Each read or delete
 * records the message id in a pending set. The Purge methods hand these sets to a server request,
 * and the UndoPurge methods refill them if that request fails. The Apply methods replay the
 * pending sets onto freshly loaded data. Changes are announced by enqueuing OnMessagesChanged,
 * OnMessagesAdded and the list events rather than through return values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Notification;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Units.Payloads;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Gameplay.Users.Data;

namespace Assets.Model.Base.Gameplay.Messages.Data {
	public class MessageWrapper : MessageWrapperReadonly {

		public MessageWrapper(User user) : base(user) {
			// Builds Dialogs from the loaded data at once, because the mark and remove methods
			// find a message's dialog through Dialogs.
			UpdateOnFullUserRefresh();
		}
		
		/// <summary>
		/// The Purge calls hand the pending ids to the next request and empty the pending set; null
		/// when nothing waits.
		/// </summary>
		public IEnumerable<long> PurgeReadMessages() {
			return Purge(ReadMessageIds);
		}

		public IEnumerable<long> PurgeDeletedMessages() {
			return Purge(DeletedMessageIds);
		}

		/// <summary>
		/// Global read marks live only in this wrapper, so they are sent and kept.
		/// </summary>
		public IEnumerable<int> PurgeReadGlobalMessages() {
			// Returns a copy, so marks made while the request is in flight do not change the list
			// being sent. An empty set gives null.
			return ReadGlobalMessagesIds.Count == 0 ? null : ReadGlobalMessagesIds.ToList();
		}

		/// <summary>
		/// Copies before clearing so the returned list survives the Clear. For example, pending {5,
		/// 7} returns [5, 7] and leaves the set empty. An empty set returns null rather than an
		/// empty list, so callers must check for null.
		/// </summary>
		private static List<T> Purge<T>(HashSet<T> pending) {
			if (pending.Count == 0) return null;
			var purged = pending.ToList();
			pending.Clear();
			return purged;
		}

		/// <summary>
		/// Puts ids back after a failed request. The ids merge with ones recorded in the meantime,
		/// and duplicates collapse in the set. The argument must not be null, so the null from an
		/// empty purge must not be passed here.
		/// </summary>
		public void UndoPurgeReadMessages(IEnumerable<long> readMessages) {
			foreach (long messageId in readMessages) {
				ReadMessageIds.Add(messageId);
			}
		}

		public void UndoPurgeDeletedMessages(IEnumerable<long> deletedMessages) {
			foreach (long messageId in deletedMessages) {
				DeletedMessageIds.Add(messageId);
			}
		}

		public void UndoPurgeReadGlobalMessages(IEnumerable<int> readGlobalMessages) {
			foreach (int globalMessagesId in readGlobalMessages) {
				ReadGlobalMessagesIds.Add(globalMessagesId);
			}
		}


		public void VipStatusContinued(int itemId, bool success) {
			// success picks the succeeded type, otherwise the failed type.
			MessageTypeId subjectTypeId = success ? MessageTypeId.VipContinuationSucceded : MessageTypeId.VipContinuationFailed;

			// Sender 0 and recipient the current user. The default AddMessage flags mean no dialog
			// rebuild and no mail notification.
			var message = NewMessage(subjectTypeId, AppModel.ServerTime.UtcNow, 0, AppModel.UserId);
			message.Body.VipActivatorId = itemId;
			AddMessage(message);
		}
		
		public void TechnologyResearched(int typeId, int level, DateTime time) {
			// No sender or recipient is set, so UpdateDialogsImpl never puts this message into a
			// dialog.
			Message message = new Message {
				Header = new MessageHeader(),
				Body = new MessageBody {
					TypeId = MessageTypeId.TechnologyResearched,
					TechnologyId = typeId,
					TechnologyLevel = level,
					Time = time
				}
			};
			AddMessage(message, false);
		}

		public void TradingPayloadArrived(DateTime now, long fromUserId, long toUserId, TradingPayload payload) {
			// A payload can carry resources, a drawing part or both, and each part produces its
			// own message. If the player sends a caravan to themselves, only the sender branch
			// notifies, because it is checked first.
			if (payload.Resources != null) {
				Message message = NewMessage(MessageTypeId.ResourcesArrived, now, fromUserId, toUserId);
				message.Body.Resources = payload.Resources;
				if (fromUserId == AppModel.UserId) {
					AppModel.Notifications.PushLocalizedNotification(
							Localizer.Instance.Localize("notifications-caravans_resources",
									AppModel.UserNotes[toUserId].UserName),
							Users.Data.NotificationGroupId.Mail);
				}
				else if (toUserId == AppModel.UserId) {
					AppModel.Notifications.Push("notification-report_my_sector_caravan",
									NotificationGroupId.Mail, 
									NotificationTransitionType.AdvisersFormTradeReportsTab);
				}
				// No generic mail notification here, since a caravan-specific one was already
				// pushed above.
				AddMessage(message, false, false);
			}
			if (payload.DrawingPart != null) {
				Message message = NewMessage(MessageTypeId.DrawingPartArrived, now, fromUserId, toUserId);
				message.Body.DrawingPart = payload.DrawingPart;
				if (fromUserId == AppModel.UserId) {
					SceneObjectType technology = StaticData.GetTechnologyForDrawing(payload.DrawingPart.TypeId);
					// If no technology matches the drawing, the notification is skipped but the
					// message is still added.
					if (technology != null)
						AppModel.Notifications.PushLocalizedNotification(
							Localizer.Instance.Localize(
								"notifications-caravans_module", 
								technology.Name, 
								AppModel.UserNotes[toUserId].UserName),
							Users.Data.NotificationGroupId.Mail);
				}
				else if (toUserId == AppModel.UserId) {
					AppModel.Notifications.Push("notification-report_my_sector_caravan",
									             NotificationGroupId.Mail,
									             NotificationTransitionType.AdvisersFormTech);
				}
				AddMessage(message, false, false);
			}
		}
		
		private Message NewMessage(MessageTypeId typeId, DateTime time,
		                           long fromUserId, long toUserId, long? allianceId = null)
		{
			return new Message {
				Header = new MessageHeader(),
				Body = new MessageBody {
					TypeId = typeId,
					Time = time,
					UserIdFrom = fromUserId,
					UserIdTo = toUserId,
					AllianceId = allianceId
				}
			};
		}

		public void AddMessage(Message message, bool needUpdateDialogs = false,bool needMailNotification = false) {
			// The local id comes from the counter, which is advanced after the add. For example,
			// counter 41 gives the message id 41 and leaves the counter at 42.
			message.Header.Id = Data.NextMesssageId;
			message.Header.Revision = UserReadContext.Current.Revision;
			message.Header.IsRead = false;
			Data.Messages.Add(message);
			Data.NextMesssageId++;
			
			// Without this flag, a dialog-type message does not appear in Dialogs until the next
			// rebuild.
			if (needUpdateDialogs) {
				UpdateDialogsImpl();
			}

			OnMessagesAdded.Enqueue();
			OnMessagesChanged.Enqueue();
			
			// Notifies only for mail that someone else sent to the current user.
			if (needMailNotification && message.Body.UserIdFrom != AppModel.UserId && message.Body.UserIdTo == AppModel.UserId) {
				AppModel.Notifications.Push("notification-mail", NotificationGroupId.Mail, NotificationTransitionType.MailForm);
			}
		}

		public void RemoveMessage(long messageId) {
			// An unknown id yields null, which the overload below ignores.
			var message = Data.Messages.FirstOrDefault(m => m.Header.Id == messageId);
			RemoveMessage(message);
		}

		public void RemoveMessage(Message message) {
			if (message == null) return;

			// Dialogs are rebuilt and the event raised only if the message was really in the list.
			if (RemoveMessageInternal(message)) {
				UpdateDialogsImpl();
				OnMessagesChanged.Enqueue();
			}
		}

	
		/// <summary>
		/// The event fires even for a duplicate. Dialogs are not rebuilt here, so a blacklisted
		/// user's dialog stays in Dialogs until the next UpdateDialogsImpl.
		/// </summary>
		public void AddToBlackList(long userId) {
			if (!Data.BlackList.Contains(userId)) {
				Data.BlackList.Add(userId);
			}
			OnBlackListChanged.Enqueue();
		}

		public void RemoveFromBlackList(long userId) {
			Data.BlackList.Remove(userId);
			OnBlackListChanged.Enqueue();
		}

	
		public void AddToExtendedList(long userId)
		{
			if (!Data.ExtendedHistoryUsers.Contains(userId)) {
				Data.RawExtendedHistoryUsers.Add(userId);
			}
			// Raised whether or not the user was added.
			OnExtendedListChanged.Enqueue();
		}

		public void RemoveFromExtendedList(long userId)
		{
			Data.ExtendedHistoryUsers.Remove(userId);
			OnExtendedListChanged.Enqueue();
		}

		/// <summary>
		/// Records the id for the next PurgeDeletedMessages only on a real removal. It never
		/// rebuilds dialogs, so callers can remove many messages and rebuild once.
		/// </summary>
		private bool RemoveMessageInternal(Message m) {
			if (Data.Messages.Remove(m)) {
				DeletedMessageIds.Add(m.Header.Id);
				return true;
			}
			return false;
		}

		public void RemoveDialog(long withUserId) {
			MessageDialog dialog = Dialogs.Find(d=>d.UserId ==withUserId);
			if (dialog == null) return;
			// These removals are taken from Data.Messages, not from the dialog's own list, so this
			// loop can run to completion. The rebuild afterwards drops the emptied dialog.
			foreach (var m in dialog.Messages) {
				RemoveMessageInternal(m);
			}
			UpdateDialogsImpl();
			OnMessagesChanged.Enqueue();
		}

		public void MarkGlobalMessageAsRead(int globalMessagesId) {
			// The set's Add returns false for an id already present, so repeated marks raise no
			// event.
			bool isChanged = ReadGlobalMessagesIds.Add(globalMessagesId);
			if (!isChanged) return;
			OnMessagesChanged.Enqueue();
		}

		public void MarkMessageAsRead(long messageId) {
			var message = Data.Messages.FirstOrDefault(m => m.Header.Id == messageId);
			MarkMessageAsRead(message);
		}

		/// <summary>
		/// Пометить как прочитанным список писем.
		/// </summary>
		/// <param name="messageIds">Список идентификаторов писем.</param>
		public void MarkMessagesAsRead(IList<long> messageIds) {
			// The query is deferred and calls Contains on the list for every message, so its cost
			// grows with messages times ids.
			var messages = from m in Data.Messages where messageIds.Contains(m.Header.Id) select m;
			bool isChanged = false;
			foreach (var message in messages) {
				if (MarkMessageAsReadImpl(message)) {
					// Report messages belong to no dialog, so Find can return null.
					MessageDialog dialog = Dialogs.Find(d => d.Messages.Contains(message));
					if (dialog != null) {
						dialog.UpdateCounters();
					}
					isChanged = true;
				}
			}
			if (isChanged) {
				OnMessagesChanged.Enqueue();
			}
		}

		public void MarkMessageAsRead(Message message) {
			if (message == null) return;

			if (MarkMessageAsReadImpl(message)) {
				MessageDialog dialog = Dialogs.Find(d => d.Messages.Contains(message));
				if (dialog != null) {
					dialog.UpdateCounters();
				}
				OnMessagesChanged.Enqueue();
			}
		}

		public void MarkDialogAsRead(long withUserId)
		{
			MessageDialog dialog = Dialogs.Find(d=>d.UserId ==withUserId);
			if (dialog == null) return;

			// MarkMessageAsReadImpl is called before the || so it runs for every message. With
			// current on the left, the first true result would short-circuit and leave the
			// remaining messages unmarked.
			bool needUpdate = dialog.Messages.Aggregate(false, (current, message) => MarkMessageAsReadImpl(message) || current);
			if (needUpdate) {
				dialog.UpdateCounters();
				OnMessagesChanged.Enqueue();
			}
		}

		private bool MarkMessageAsReadImpl(Message message) {
			// Returns true only on an unread-to-read change, which also queues the id for
			// PurgeReadMessages.
			if (message.Header.IsRead) return false;
			message.Header.IsRead = true;
			ReadMessageIds.Add(message.Header.Id);
			return true;
		}

		/// <summary>
		/// A new battle report moves the player's last battle date up to the battle's time.
		/// </summary>
		public void ProcessBattle(Message message) {
			if (message.Body.TypeId != MessageTypeId.BattleResult || message.Body.BattleResult == null) return;
			var stats = User.GameData.StatsData;
			DateTime battleTime = message.Body.BattleResult.Time;
			// The date only moves forward. For example, with a stored 10:00, a report timed 09:00
			// leaves it unchanged.
			if (stats.LastBattleDate == null || stats.LastBattleDate.Value < battleTime) {
				stats.LastBattleDate = battleTime;
			}
		}

		public void ProcessNewMessage(UserEditContext user, Message message) {
			// Only AllianceMemberDeleted is acted on; other types pass through unchanged.
			switch (message.Body.TypeId) {

				case MessageTypeId.AllianceMemberDeleted:
					if (user.Alliance.HasAlliance && message.Body.ChangedUserId.HasValue) {
						user.Alliance.Wall.OnUserRemovedFromAlliance(message.Body.ChangedUserId.Value);
					}
					break;
			}
		}
		
		public void UpdateOnFullUserRefresh() {
			UpdateDialogsImpl();
			OnMessagesChanged.Enqueue();
			OnBlackListChanged.Enqueue();
			OnExtendedListChanged.Enqueue();
		}

		private void UpdateDialogsImpl() {
			// Maps each existing dialog's user to its own list and clears it, so the MessageDialog
			// objects survive and are refilled in place instead of recreated.
			Dictionary<long, List<Message>> dialogByUsers = new Dictionary<long, List<Message>>(Dialogs.Count);
			foreach (MessageDialog dialog in Dialogs) {
				dialogByUsers[dialog.UserId] = dialog.Messages;
				dialog.Messages.Clear();
			}

			foreach (Message message in Data.Messages) {
				// Only user messages, alliance global messages and chat bans form dialogs.
				if (message.Body.TypeId != MessageTypeId.UserMessage && message.Body.TypeId != MessageTypeId.AllianceGlobalMessage && message.Body.TypeId != MessageTypeId.ChatBan)
					continue;
				if (!message.Body.UserIdFrom.HasValue || !message.Body.UserIdTo.HasValue)
					continue;
				long withUserId = -1;
				if (message.Body.AllianceId.HasValue && message.Body.TypeId == MessageTypeId.AllianceGlobalMessage) {
					// Gives a negative key. For example, user 100 and alliance 7 give -107.
					withUserId = -AppModel.UserId - message.Body.AllianceId.Value;
				}
				else if (AppModel.UserId == message.Body.UserIdFrom.Value) {
					withUserId = message.Body.UserIdTo.Value;
				}
				else if (AppModel.UserId == message.Body.UserIdTo.Value) {
					withUserId = message.Body.UserIdFrom.Value;
				}
				
				// A value of -1 means the message was neither from nor to the current user.
				if (withUserId == -1) continue;
				
				if (BlackList.Contains(withUserId))
					continue;
				
				List<Message> dialog;
				if (dialogByUsers.ContainsKey(withUserId)) {
					dialog = dialogByUsers[withUserId];
				}
				else {
					dialog = new List<Message>();
					dialogByUsers[withUserId] = dialog;
					// A new correspondent gets a dialog appended. Dialogs that received nothing
					// keep their cleared list until the pruning below.
					Dialogs.Add(new MessageDialog(withUserId, dialog));
				}
				dialog.Add(message);
			}
			
			int i = 0;
			// Removes emptied dialogs in place; the index advances only when nothing was removed.
			while (i < Dialogs.Count) {
				if (Dialogs[i].Messages.Count == 0) {
					Dialogs.RemoveAt(i);
				}
				else {
					i++;
				}
			}
			foreach (MessageDialog messageDialog in Dialogs) {
				messageDialog.SortMessages();
				messageDialog.UpdateCounters();
			}
			// The ordering comes from MessageDialog's own comparison.
			Dialogs.Sort();
		}
		
		public void ApplyReadMessages() {
			// Re-marks reloaded messages whose ids are still pending. The id is already in the
			// set, so only the message flag and the counters change.
			foreach (Message message in Messages) {
				if (ReadMessageIds.Contains(message.Header.Id)) {
					MarkMessageAsRead(message);
				}
			}
		}

		public void ApplyDeletedMessages() {
			// Iterates backwards because removal shrinks Data.Messages; going forward would skip
			// the element after each removed one.
			for (int i = Messages.Count - 1; i >= 0; i--) {
				Message message = Data.Messages[i];
				if (DeletedMessageIds.Contains(message.Header.Id)) {
					RemoveMessageInternal(message);
				}
			}
			// One rebuild after all removals.
			UpdateDialogsImpl();
		}

		public void ApplyReadGlobalMessages() {
			// GlobalMessages stays null until UpdateGlobalMessages is first called.
			if (GlobalMessages == null) return;
			
			foreach (GlobalMessage gMessage in GlobalMessages) {
				if (ReadGlobalMessagesIds.Contains(gMessage.Id)) {
					MarkGlobalMessageAsRead(gMessage.Id);
				}
			}
		}

		public void UpdateGlobalMessages(List<GlobalMessage> gMessages) {
			// Sorts the caller's list in place with the newest FromTime first. Nullable.Compare
			// ranks null below any value, so the swapped arguments put entries with no FromTime
			// last.
			gMessages.Sort((a, b) => Nullable.Compare(b.FromTime, a.FromTime));
			GlobalMessages = gMessages;
		}

		public void SetReportOwnSectorLossesThreshold(int threshhold) {
			// Both branches leave the wrapper field holding the requested value.
			// PurgeReportOwnSectorLossesThreshold later compares it with Data.
			if (!Data.BattleReportOwnSectorLossesThreshold.HasValue || Data.BattleReportOwnSectorLossesThreshold.Value.CompareTo(threshhold) != 0)
				BattleReportOwnSectorLossesThreshold = threshhold;
			else
				 BattleReportOwnSectorLossesThreshold = Data.BattleReportOwnSectorLossesThreshold;
		}

		public void SetReportReinforcementLossesThreshold(int threshhold) {
			if (!Data.BattleReportReinforcementLossesThreshold.HasValue || Data.BattleReportReinforcementLossesThreshold.Value.CompareTo(threshhold) != 0)
				BattleReportReinforcementLossesThreshold = threshhold;
			else
				BattleReportReinforcementLossesThreshold = Data.BattleReportReinforcementLossesThreshold;
		}
		public void SetReportTowerLossesThreshold(int threshhold) {
			if (!Data.BattleReportTowerLossesThreshold.HasValue || Data.BattleReportTowerLossesThreshold.Value.CompareTo(threshhold) != 0)
				BattleReportTowerLossesThreshold = threshhold;
			else
				BattleReportTowerLossesThreshold = Data.BattleReportTowerLossesThreshold;
		}

		public void SetIgnoreSuccessIntelligenceDefense(bool ignore) {
			if (!Data.IgnoreSuccessIntelligenceDefense.HasValue || Data.IgnoreSuccessIntelligenceDefense.Value.CompareTo(ignore) != 0)
				IgnoreSuccessIntelligenceDefense = ignore;
			else
				IgnoreSuccessIntelligenceDefense = Data.IgnoreSuccessIntelligenceDefense;
		}

		public void SetIgnoreSuccesTowerGuardDefense(bool ignore) {
			if (!Data.IgnoreSuccesTowerGuardDefense.HasValue || Data.IgnoreSuccesTowerGuardDefense.Value.CompareTo(ignore) != 0)
				IgnoreSuccesTowerGuardDefense = ignore;
			else
				IgnoreSuccesTowerGuardDefense = Data.IgnoreSuccesTowerGuardDefense;
		}

		public int? PurgeReportOwnSectorLossesThreshold() {
			// Returns the field only when it is set and differs from Data, and it never clears the
			// field. For example, Data 50 and field 80 return 80, while field 50 returns null.
			if (BattleReportOwnSectorLossesThreshold != null && BattleReportOwnSectorLossesThreshold.Value != Data.BattleReportOwnSectorLossesThreshold) {
				return BattleReportOwnSectorLossesThreshold;
			}
			return null;
		}
		public int? PurgeReportReinforcementLossesThreshold() {
			if (BattleReportReinforcementLossesThreshold != null && BattleReportReinforcementLossesThreshold.Value != Data.BattleReportReinforcementLossesThreshold) {
				return BattleReportReinforcementLossesThreshold;
			}
			return null;
		}
		public int? PurgeReportTowerLossesThreshold() {
			if (BattleReportTowerLossesThreshold != null && BattleReportTowerLossesThreshold.Value != Data.BattleReportTowerLossesThreshold) {
				return BattleReportTowerLossesThreshold;
			}
			return null;
		}
		public bool? PurgeIgnoreSuccessIntelligenceDefense() {
			// Same rule as the thresholds: null means there is nothing to send.
			if (IgnoreSuccessIntelligenceDefense != null && IgnoreSuccessIntelligenceDefense.Value != Data.IgnoreSuccessIntelligenceDefense) {
				return IgnoreSuccessIntelligenceDefense;
			}
			return null;
		}
		public bool? PurgeIgnoreSuccesTowerGuardDefense() {
			if (IgnoreSuccesTowerGuardDefense != null && IgnoreSuccesTowerGuardDefense.Value != Data.IgnoreSuccesTowerGuardDefense) {
				return IgnoreSuccesTowerGuardDefense;
			}
			return null;
		}
	}
}
