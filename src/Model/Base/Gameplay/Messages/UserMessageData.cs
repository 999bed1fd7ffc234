/*
 * Keeps a user's mail state under short JSON keys: serialized messages, counters, battle-report
 * thresholds and flags, a black list and pending messages. Messages exposes one merged list of
 * regular and extended-history messages, built lazily on first read. Update merges an incoming
 * copy into that list by header ID, runs per-message processing for each new entry and raises one
 * OnMessagesAdded event if any were added, then copies the remaining fields and triggers the
 * full-refresh handler. CalcHash folds every field into one int.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Common.ProfanityFilter;
using Assets.Model.Base.Gameplay.Messages.Data;
using Json;

namespace Assets.Model.Base.Gameplay.Messages
{
	public class UserMessageData : IUpdatable<UserMessageData>
	{
		[JsonAttribute("i")]
		public long NextMesssageId;

		[JsonAttribute("s")]
		public int MessagesSentToday;

		[JsonAttribute("t")]
		public long SentUrlsInMessagesTimes;

		[JsonAttribute("h")]
		public long SentForbiddenWordsTimes;

		[JsonAttribute("l")]
		public int? BattleReportOwnSectorLossesThreshold;

		[JsonAttribute("tl")]
		public int? BattleReportTowerLossesThreshold;

		[JsonAttribute("rl")]
		public int? BattleReportReinforcementLossesThreshold;

		[JsonAttribute("c")]
		public bool? IgnoreSuccessIntelligenceDefense;

		[JsonAttribute("x")]
		public bool? IgnoreSuccesTowerGuardDefense;

		[JsonAttribute("z")]
		public DateTime? LastRatingWinnersMessageTime;

		[JsonAttribute("m")]
		public List<Message> RawMessages;

		[JsonAttribute("d")]
		public List<int> DiplomaticAdviserBattleReportsTypes;

		[JsonAttribute("b")]
		public List<long> BlackList;

		[JsonAttribute("r")]
		public bool ConsumptionBonusBoostAutoRenewalMessageSent;

		[JsonAttribute("p")]
		public List<PendingMessage> PendingMessages;

		/// <summary>
		/// Merged list behind Messages; null until the first read or the first merge.
		/// </summary>
		private List<Message> _messages;

		[JsonAttribute(".e")]
		public List<long> RawExtendedHistoryUsers;

		[JsonAttribute(".m")]
		public List<Message> ExtendedHistoryMessages;

		public List<Message> Messages
		{
			get
			{
				return _messages ?? InitMessages();
			}
		}

		/// <summary>
		/// Never returns null: a missing list is replaced by an empty one, which is stored back
		/// into RawExtendedHistoryUsers.
		/// </summary>
		public List<long> ExtendedHistoryUsers
		{
			get
			{
				return RawExtendedHistoryUsers ?? (RawExtendedHistoryUsers = new List<long>());
			}
		}

		public void Update(UserEditContext user, UserMessageData data)
		{
			// Merging runs before the other fields are copied, and the event is enqueued only when
			// at least one message was added.
			if (UpdateMessages(user, data.RawMessages, data.ExtendedHistoryMessages))
			{
				user.Messages.OnMessagesAdded.Enqueue();
			}
			// Lists are taken from data by reference, not copied.
			BlackList = data.BlackList;
			NextMesssageId = data.NextMesssageId;
			MessagesSentToday = data.MessagesSentToday;
			SentUrlsInMessagesTimes = data.SentUrlsInMessagesTimes;
			SentForbiddenWordsTimes = data.SentForbiddenWordsTimes;
			BattleReportOwnSectorLossesThreshold = data.BattleReportOwnSectorLossesThreshold;
			BattleReportTowerLossesThreshold = data.BattleReportTowerLossesThreshold;
			BattleReportReinforcementLossesThreshold = data.BattleReportReinforcementLossesThreshold;
			IgnoreSuccessIntelligenceDefense = data.IgnoreSuccessIntelligenceDefense;
			IgnoreSuccesTowerGuardDefense = data.IgnoreSuccesTowerGuardDefense;
			LastRatingWinnersMessageTime = data.LastRatingWinnersMessageTime;
			DiplomaticAdviserBattleReportsTypes = data.DiplomaticAdviserBattleReportsTypes;
			ConsumptionBonusBoostAutoRenewalMessageSent = data.ConsumptionBonusBoostAutoRenewalMessageSent;
			RawExtendedHistoryUsers = data.RawExtendedHistoryUsers;
			PendingMessages = data.PendingMessages;
			// Called last so the refresh handler sees every copied value.
			user.Messages.UpdateOnFullUserRefresh();
		}

		public int CalcHash()
		{
			// Each step multiplies by 397 and XORs in the next value, and int overflow wraps. Null
			// nullable fields and null lists add 0, and field order is part of the result.
			int hash = NextMesssageId.GetHashCode();
			hash = (hash * 397 ^ MessagesSentToday);
			hash = (hash * 397 ^ SentUrlsInMessagesTimes.GetHashCode());
			hash = (hash * 397 ^ SentForbiddenWordsTimes.GetHashCode());
			hash = (hash * 397 ^ BattleReportOwnSectorLossesThreshold.GetHashCode());
			hash = (hash * 397 ^ BattleReportTowerLossesThreshold.GetHashCode());
			hash = (hash * 397 ^ BattleReportReinforcementLossesThreshold.GetHashCode());
			hash = (hash * 397 ^ IgnoreSuccessIntelligenceDefense.GetHashCode());
			hash = (hash * 397 ^ IgnoreSuccesTowerGuardDefense.GetHashCode());
			hash = (hash * 397 ^ LastRatingWinnersMessageTime.GetHashCode());
			hash = (hash * 397 ^ ConsumptionBonusBoostAutoRenewalMessageSent.GetHashCode());
			hash = (hash * 397 ^ ((DiplomaticAdviserBattleReportsTypes == null) ? 0 : UpdatableUtils.CalcHash(DiplomaticAdviserBattleReportsTypes)));
			hash = (hash * 397 ^ ((RawMessages == null) ? 0 : UpdatableUtils.CalcHash(RawMessages)));
			hash = (hash * 397 ^ ((BlackList == null) ? 0 : UpdatableUtils.CalcHash(BlackList)));
			hash = (hash * 397 ^ ((PendingMessages == null) ? 0 : UpdatableUtils.CalcHash(PendingMessages)));
			hash = (hash * 397 ^ ((ExtendedHistoryMessages == null) ? 0 : UpdatableUtils.CalcHash(ExtendedHistoryMessages)));
			return hash * 397 ^ ((ExtendedHistoryUsers == null) ? 0 : UpdatableUtils.CalcHash(ExtendedHistoryUsers));
		}

		private List<Message> InitMessages()
		{
			// With extended history, the merged list is a new list holding regular messages first
			// and then extended ones, so merge edits touch neither source list. Without it, the
			// merged list is the RawMessages instance itself.
			if (ExtendedHistoryMessages != null)
			{
				return _messages = RawMessages.Concat(ExtendedHistoryMessages).ToList();
			}
			return _messages = RawMessages;
		}

		private bool UpdateMessages(UserEditContext user, List<Message> regularMessages, List<Message> extensionMessages)
		{
			// A null regular list counts as no message data: nothing is merged and no event fires.
			if (regularMessages == null)
			{
				return false;
			}
			if (extensionMessages == null)
			{
				extensionMessages = new List<Message>();
			}
			if (_messages == null)
			{
				_messages = Messages ?? new List<Message>();
			}
			// Walks backwards so that Remove doesn't shift items not yet visited. Each held
			// message is matched by ID against the regular list first and then the extended list;
			// a match is updated in place and no match drops it.
			for (int i = _messages.Count - 1; i >= 0; i--)
			{
				Message thisElement = _messages[i];
				Message message = regularMessages.Find((Message other) => CompareMessages(other, thisElement)) ?? extensionMessages.Find((Message other) => CompareMessages(other, thisElement));
				if (message == null)
				{
					_messages.Remove(thisElement);
				}
				else
				{
					thisElement.Update(user, message);
				}
			}
			bool result = false;
			// Appends incoming messages whose IDs aren't held yet. Example: held IDs 1,2,3,
			// regular 2,3,4, extended 5 → 1 is removed, 2 and 3 are updated, 4 then 5 are
			// appended, and true is returned. An ID repeated in the input is added only once.
			foreach (Message otherMessage in regularMessages)
			{
				Message existingMessage = _messages.Find((Message thisMessage) => CompareMessages(thisMessage, otherMessage));
				if (existingMessage == null)
				{
					_messages.Add(otherMessage);
					OnMessageAdded(user, otherMessage);
					result = true;
				}
			}
			foreach (Message otherMessage in extensionMessages)
			{
				Message existingMessage = _messages.Find((Message thisMessage) => CompareMessages(thisMessage, otherMessage));
				if (existingMessage == null)
				{
					_messages.Add(otherMessage);
					OnMessageAdded(user, otherMessage);
					result = true;
				}
			}
			return result;
		}

		private static bool CompareMessages(Message first, Message second)
		{
			// Two messages count as the same when their header IDs are equal; all other contents
			// are ignored.
			return first.Header.Id == second.Header.Id;
		}

		private static void OnMessageAdded(UserEditContext user, Message addedMessage)
		{
			// Censoring comes before the battle and new-message handlers, so both of them see the
			// filtered text.
			addedMessage.Body.Text = ProfanityManager.Censor(addedMessage.Body.Text);
			user.Messages.ProcessBattle(addedMessage);
			user.Messages.ProcessNewMessage(user, addedMessage);
		}
	}
}
