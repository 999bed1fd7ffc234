/*
 * Holds a user's account-wide record: sign-in times, purchases, session stats, tutorial progress
 * and unread support ticket IDs. Update refreshes it from a newer copy, mostly by overwriting
 * fields. CalcHash folds a subset of the fields into one int. GetNextEvent makes normalization
 * stop at each midnight. IDs of tickets read on this client collect in a private set. A caller
 * snapshots that set with GetMarkedAsReadTicketIds, then either clears it with
 * ApplyMarkedAsReadTicketIds or re-adds the snapshot with UndoGetMarkedAsReadTicketIds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Normalization;
using KayakoRestApi.Core.Tickets;
using Assets.ViewModel.Base;
using Json;

namespace Assets.Model.Base.Gameplay.Users.Data
{
	public class UserCommonData : INormalizable, IUpdatable<UserCommonData>
	{
		[JsonAttribute("r")]
		public DateTime RegistrationTime;

		[JsonAttribute("z")]
		public UserRegType RegType;

		[JsonAttribute("v")]
		public DateTime LastSignInTime;

		[JsonAttribute("v2")]
		public DateTime? LastSignInTimePrev;

		[JsonAttribute("ip")]
		public string LastSignInIp;

		[JsonAttribute("e")]
		public DateTime LastActivityTime;

		[JsonAttribute("u")]
		public DateTime? LastLevelUpTime;

		[JsonAttribute("i")]
		public string InviterSocialId;

		[JsonAttribute("gb")]
		public int? RecievedEntryBonuses;

		// LoyaltyProgram
		[JsonAttribute("l")]
		public int LoyaltyProgramDaysLeft;

		[JsonAttribute("t")]
		public List<int> BoughtTroopKitIds;

		[JsonAttribute("k")]
		public DateTime? ResourcesKitBuyDate;

		[JsonAttribute("y")]
		public List<int> BoughtResourceKitIds;

		[JsonAttribute("o")]
		public List<SpecialOffer> SpecialOffers;

		[JsonAttribute(".bi")]
		public List<int> BoughtItemIds;

		[JsonAttribute(".bg")]
		public Dictionary<int, List<int>> BoughtItemByGroup;

		[JsonAttribute("d")]
		public long PlayedDays; 

		[JsonAttribute("g")]
		public long TotalInGameTimeMs;

		[JsonAttribute("s")]
		public List<UserSessionInfo> LastUserSessions;

		[JsonAttribute("m")]
		public int SentMineMessages;

		[JsonAttribute("c")]
		public int SentCyborgMessages;

		[JsonAttribute("a")]
		public int SentArtifactMessages;

		[JsonAttribute("q")]
		public int SentInstructions;

		[JsonAttribute("f")]
		public int SentFbPreliminaryAllianceInstructionMessages;

		[JsonAttribute("rc")]
		public bool ResetDeviceCache;

		[JsonAttribute("rm")]
		public string ShowConsoleCommand;

		[JsonAttribute("ll")]
		public long LastLogicSessionId;

		[JsonAttribute("rt")]
		public int? ReloginTimeout;

		[JsonAttribute("nf")]
		public DateTime? NppFirstPresentationTime;

		[JsonAttribute("np")]
		public DateTime? NppLastPresentationTime;

		[JsonAttribute("nn")]
		public DateTime? NppNextPresentationTime;

		[JsonAttribute("vp")]
		public bool IsVip;

		[JsonAttribute("bc")]
		public long? BanCurseId;

		[JsonAttribute(".db")]
		public DateTime? DepositBlockExpirationTime;

		[JsonAttribute("zd")]
		public Dictionary<UserTutorialId, bool> CompletedTutorials;

		/// <summary>
		/// Defaults to 1 on a new instance.
		/// </summary>
		[JsonAttribute(".ti")]
		public int NextTutorialStateId = 1;

		[JsonAttribute(".ts")]
		public UserTutorialState LastTutorialState;

		[JsonAttribute(".km")]
		public List<int> UnreadedKayakoTicketIds;
		/// <summary>
		/// Holds ticket IDs read on this client until ApplyMarkedAsReadTicketIds clears them; as a
		/// HashSet, it keeps one entry when the same ticket is marked twice.
		/// </summary>
		private readonly HashSet<int> _readedTicketIds = new HashSet<int>();
		/// <summary>
		/// Queued when Update brings a different unread list, or when a ticket moves from unread to
		/// read in this class.
		/// </summary>
		public readonly EventNoExcept OnTicketsUpdated = new EventNoExcept("UserCommonData.OnTicketsUpdated");

		public UserCommonData()
		{
		}

		public void Update(UserEditContext user, UserCommonData other)
		{
			// Fields are overwritten unconditionally; lists are assigned by reference, so both
			// instances share the same list objects afterwards.
			RegistrationTime = other.RegistrationTime;
			RegType = other.RegType;
			LastSignInTime = other.LastSignInTime;
			LastSignInTimePrev = other.LastSignInTimePrev;
			LastSignInIp = other.LastSignInIp;
			LastActivityTime = other.LastActivityTime;
			LastLevelUpTime = other.LastLevelUpTime;
			InviterSocialId = other.InviterSocialId;
			RecievedEntryBonuses = other.RecievedEntryBonuses;
			LoyaltyProgramDaysLeft = other.LoyaltyProgramDaysLeft;
			BoughtTroopKitIds = other.BoughtTroopKitIds;
			ResourcesKitBuyDate = other.ResourcesKitBuyDate;
			BoughtResourceKitIds = other.BoughtResourceKitIds;
			PlayedDays = other.PlayedDays;
			TotalInGameTimeMs = other.TotalInGameTimeMs;
			SentMineMessages = other.SentMineMessages;
			SentCyborgMessages = other.SentCyborgMessages;
			SentArtifactMessages = other.SentArtifactMessages;
			SentInstructions = other.SentInstructions;
			SentFbPreliminaryAllianceInstructionMessages = other.SentFbPreliminaryAllianceInstructionMessages;
			ResetDeviceCache = other.ResetDeviceCache;
			LastLogicSessionId = other.LastLogicSessionId;
			NppFirstPresentationTime = other.NppFirstPresentationTime;
			NppLastPresentationTime = other.NppLastPresentationTime;
			NppNextPresentationTime = other.NppNextPresentationTime;
			IsVip = other.IsVip;
			BanCurseId = other.BanCurseId;
			DepositBlockExpirationTime = other.DepositBlockExpirationTime;
			SpecialOffers = other.SpecialOffers;
			LastUserSessions = other.LastUserSessions;

			// The unread list is swapped and the event queued only when UpdatableUtils reports a
			// difference, so an unchanged list wakes no listeners.
			if (UpdatableUtils.IsDifferent(UnreadedKayakoTicketIds, other.UnreadedKayakoTicketIds))
			{
				UnreadedKayakoTicketIds = other.UnreadedKayakoTicketIds;
				OnTicketsUpdated.Enqueue();
			}

			// ReloginTimeout is not stored here; a non-null value in seconds goes straight to
			// settings, so 90 becomes a 1.5-minute pause, while null leaves the setting as it was.
			if (other.ReloginTimeout != null)
			{
				AppModel.Settings.MaxNoRestartPause = TimeSpan.FromSeconds(other.ReloginTimeout.Value);
			}
		}

		public int CalcHash()
		{
			// Each step multiplies the running hash by 397 and XORs in the next field; int
			// overflow wraps in the default unchecked context, and a nullable without a value
			// hashes to 0.
			var hash = RegistrationTime.GetHashCode();
			hash = hash * 397 ^ (int)RegType;
			hash = hash * 397 ^ LastSignInTime.GetHashCode();
			hash = hash * 397 ^ LastSignInTimePrev.GetHashCode();
			hash = hash * 397 ^ (LastSignInIp != null ? LastSignInIp.GetHashCode() : 0);
			hash = hash * 397 ^ LastActivityTime.GetHashCode();
			hash = hash * 397 ^ LastLevelUpTime.GetHashCode();
			hash = hash * 397 ^ (InviterSocialId != null ? InviterSocialId.GetHashCode() : 0);
			hash = hash * 397 ^ RecievedEntryBonuses.GetHashCode();
			hash = hash * 397 ^ LoyaltyProgramDaysLeft;
			hash = hash * 397 ^ ResourcesKitBuyDate.GetHashCode();
			hash = hash * 397 ^ PlayedDays.GetHashCode();
			hash = hash * 397 ^ TotalInGameTimeMs.GetHashCode();
			hash = hash * 397 ^ SentMineMessages.GetHashCode();
			hash = hash * 397 ^ SentCyborgMessages.GetHashCode();
			hash = hash * 397 ^ SentArtifactMessages.GetHashCode();
			hash = hash * 397 ^ SentInstructions.GetHashCode();
			hash = hash * 397 ^ SentFbPreliminaryAllianceInstructionMessages.GetHashCode();
			hash = hash * 397 ^ ResetDeviceCache.GetHashCode();
			hash = hash * 397 ^ LastLogicSessionId.GetHashCode();
			hash = hash * 397 ^ NppFirstPresentationTime.GetHashCode();
			hash = hash * 397 ^ NppLastPresentationTime.GetHashCode();
			hash = hash * 397 ^ NppNextPresentationTime.GetHashCode();
			hash = hash * 397 ^ IsVip.GetHashCode();
			hash = hash * 397 ^ BanCurseId.GetHashCode();
			hash = hash * 397 ^ DepositBlockExpirationTime.GetHashCode();
			// Reference-type fields contribute 0 when null, so an absent list hashes without
			// throwing.
			hash = hash * 397 ^ (BoughtResourceKitIds != null ? BoughtResourceKitIds.CalcHash() : 0);
			hash = hash * 397 ^ (LastUserSessions != null ? LastUserSessions.CalcHash() : 0);
			hash = hash * 397 ^ (SpecialOffers != null ? SpecialOffers.CalcHash() : 0);
			hash = hash * 397 ^ (BoughtTroopKitIds != null ? BoughtTroopKitIds.CalcHash() : 0);
			return hash;
		}

		public INEvent GetNextEvent(UserEditContext user, DateTime time)
		{
			// This is the midnight after the current normalization time, so day D 14:00 gives day
			// D+1 00:00. An event at that moment is returned only if it is no later than the
			// target time; otherwise null means no day boundary lies in range.
			var nextTime = user.Normalization.Time.AddDays(1).Date;
			return user.Normalization.Time < nextTime && nextTime <= time ? new NEvent(nextTime) : null;
		}

		public int GetUnreadedTicketsCount()
		{
			// A null list counts as zero unread tickets.
			return UnreadedKayakoTicketIds == null ? 0 : UnreadedKayakoTicketIds.Count;
		}

		public List<int> GetMarkedAsReadTicketIds()
		{
			// Returns a copy, so later marks do not change the caller's list; an empty set yields
			// null rather than an empty list.
			return _readedTicketIds.Count == 0 ? null : new List<int>(_readedTicketIds);
		}

		public void ApplyMarkedAsReadTicketIds()
		{
			// Clears every pending ID, including any marked after a snapshot was taken.
			_readedTicketIds.Clear();
		}

		public void UndoGetMarkedAsReadTicketIds(List<int> ticktIds)
		{
			// A null snapshot, as returned for an empty set, is ignored; re-adding IDs already in
			// the set has no effect.
			if (ticktIds == null)
				return;

			foreach (var id in ticktIds)
			{
				_readedTicketIds.Add(id);
			}
		}

		public void MarkAsReadTicket(Ticket ticket)
		{
			// A ticket already flagged read in the support data needs no local mark.
			if (ticket.IsRead)
				return;

			// The ID is recorded in the pending set and dropped from the unread list; the event
			// fires even if the ID was not in that list.
			_readedTicketIds.Add(ticket.Id);
			if (UnreadedKayakoTicketIds != null)
				UnreadedKayakoTicketIds.Remove(ticket.Id);

			OnTicketsUpdated.Enqueue();
		}

		public void UpdateTicketsReadState()
		{
			if (UnreadedKayakoTicketIds == null)
				return;

			// Collects unread IDs whose ticket is flagged read in the support ticket list, then
			// adds unread IDs missing from that list entirely. For example, unread [3, 5, 7] with
			// ticket 3 read and ticket 5 unread moves 3 and 7, leaving [5].
			var tickets = AppViewModel.KayakoSupport.Tickets
				.Where(t => t.IsRead)
				.Where(ticket => UnreadedKayakoTicketIds.Contains(ticket.Id)).Select(t => t.Id)
				.ToList();

			tickets.AddRange(UnreadedKayakoTicketIds.Where(t => AppViewModel.KayakoSupport.Tickets.All(kt => kt.Id != t)));

			// The loop walks the separate tickets list, so removing entries from
			// UnreadedKayakoTicketIds inside it does not disturb the iteration.
			foreach (int id in tickets)
			{
				_readedTicketIds.Add(id);
				UnreadedKayakoTicketIds.Remove(id);
			}

			// The event is queued only when at least one ID moved.
			if (tickets.Count > 0)
				OnTicketsUpdated.Enqueue();
		}

		public static List<UserTutorialId> GetTutorialIds()
		{
			// A new list is built on each call in a fixed order, so callers may change it freely.
			return new List<UserTutorialId>()
			{
				UserTutorialId.Main,
				UserTutorialId.GlobalMap,
				UserTutorialId.Items,
				UserTutorialId.SendTroops,
				UserTutorialId.CCFirstLocation
			};
		}
	}
}
