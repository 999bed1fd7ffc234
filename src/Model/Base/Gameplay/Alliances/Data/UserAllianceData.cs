/*
 * Holds the current user's own alliance state: alliance and rank, rights, requests and
 * invitations, mobilizers, dates, activity counters, read wall messages and the applied wonder
 * bonus. Update copies the plain fields across. It queues the wall and wonder events only when
 * those values changed, then resets academy joining progress. CalcHash folds every field that
 * Update copies into one int. UserAllianceInvitation and UserAllianceRequest are the entries of
 * the two lists.
 */
using System;
using System.Collections.Generic;
using Json;

namespace Assets.Model.Base.Gameplay.Alliances.Data
{
	public class UserAllianceData : IUpdatable<UserAllianceData>
	{
		[Json("i")]
		public long? AllianceId;

		[Json("r")]
		public AllianceMemberRankId? RankId;

		[Json("c")]
		public bool CanUseAntigen;

		[Json("w")]
		public bool CanMakeDiplomaticDecisions;

		[Json("a")]
		public List<UserAllianceRequest> Requests;

		[Json("n")]
		public List<UserAllianceInvitation> Invitations;

		[Json("mc")]
		public int MobilizersCount;

		[Json("d")]
		public bool MobilizersWasGiven;

		[Json("j")]
		public DateTime? JoinDate;

		[Json("l")]
		public bool LastVisitTimeChanged;

		[Json("g")]
		public bool? AchievementsWereGranted;

		[Json("e")]
		public List<BoughtAllianceExtension> BoughtExtensions;

		[Json("u")]
		public int TowerUpdatesToday;

		[Json("v")]
		public DateTime? LeavingDate;

		[Json("o")]
		public long? LastAllianceId;

		[Json("at")]
		public double TroopsTrainedPowerPoints;

		[Json("al")]
		public int RaidLocationsCompleted;

		[Json("ar")]
		public double ResourcesRobbed;

		[Json("ad")]
		public int DailyQuestsCompleted;

		[Json("ak")]
		public long OpponentLossesPowerPoints;

		[Json(".wr")]
		public List<long> ReadWallMessages;

		[Json(".wb")]
		public int? AppliedWonderBonus;

        public UserAllianceData()
		{

		}

		public void Update(UserEditContext user, UserAllianceData other)
		{
			AllianceId = other.AllianceId;
			RankId = other.RankId;
			CanUseAntigen = other.CanUseAntigen;
			CanMakeDiplomaticDecisions = other.CanMakeDiplomaticDecisions;
			MobilizersCount = other.MobilizersCount;
			MobilizersWasGiven = other.MobilizersWasGiven;
			JoinDate = other.JoinDate;
			LastVisitTimeChanged = other.LastVisitTimeChanged;
			AchievementsWereGranted = other.AchievementsWereGranted;
			TowerUpdatesToday = other.TowerUpdatesToday;
			LeavingDate = other.LeavingDate;
			Requests = other.Requests;
			Invitations = other.Invitations;
			BoughtExtensions = other.BoughtExtensions;
			LastAllianceId = other.LastAllianceId;
			TroopsTrainedPowerPoints = other.TroopsTrainedPowerPoints;
			RaidLocationsCompleted = other.RaidLocationsCompleted;
			ResourcesRobbed = other.ResourcesRobbed;
			DailyQuestsCompleted = other.DailyQuestsCompleted;
			OpponentLossesPowerPoints = other.OpponentLossesPowerPoints;

			// The list is replaced only when it differs, so MessagesReadChanged fires only on a
			// real change and not on every refresh.
			if (UpdatableUtils.IsDifferent(ReadWallMessages, other.ReadWallMessages))
			{
				ReadWallMessages = other.ReadWallMessages;
				user.Alliance.Wall.MessagesReadChanged.Enqueue();
			}

			// AppliedWonderBonus is passed by ref, and OnWonderBonusChanged is queued only when
			// the call returns true.
			if (UpdatableUtils.Update(ref AppliedWonderBonus, other.AppliedWonderBonus))
			{
				user.Alliance.OnWonderBonusChanged.Enqueue();
			}

			// Runs on every Update whatever changed, so any pending academy joining progress is
			// set back to false after each sync.
			user.Alliance.SetAcademyJoiningRequestProgress(false);
		}

		public int CalcHash()
		{
			// Each step multiplies by 397 and XORs in the next field. Integer overflow wraps in
			// the default unchecked context, and changing the field order changes the result.
			// Example: a running hash of 1 with MobilizersCount 0 gives 397.
			int hash = AllianceId.GetHashCode();
			hash = (hash * 397) ^ RankId.GetHashCode();
			hash = (hash * 397) ^ CanUseAntigen.GetHashCode();
			hash = (hash * 397) ^ CanMakeDiplomaticDecisions.GetHashCode();
			hash = (hash * 397) ^ MobilizersCount;
			hash = (hash * 397) ^ MobilizersWasGiven.GetHashCode();
			hash = (hash * 397) ^ JoinDate.GetHashCode();
			hash = (hash * 397) ^ LastVisitTimeChanged.GetHashCode();
			hash = (hash * 397) ^ AchievementsWereGranted.GetHashCode();
			hash = (hash * 397) ^ TowerUpdatesToday;
			hash = (hash * 397) ^ LeavingDate.GetHashCode();
			// Null lists and nullable values contribute 0 here instead of throwing.
			hash = (hash * 397) ^ (Requests != null ? UpdatableUtils.CalcHash(Requests) : 0);
			hash = (hash * 397) ^ (Invitations != null ? UpdatableUtils.CalcHash(Invitations) : 0);
			hash = (hash * 397) ^ (BoughtExtensions != null ? UpdatableUtils.CalcHash(BoughtExtensions) : 0);
			hash = (hash * 397) ^ (LastAllianceId != null ? LastAllianceId.GetHashCode() : 0);
			hash = (hash * 397) ^ TroopsTrainedPowerPoints.GetHashCode();
			hash = (hash * 397) ^ RaidLocationsCompleted.GetHashCode();
			hash = (hash * 397) ^ ResourcesRobbed.GetHashCode();
			hash = (hash * 397) ^ DailyQuestsCompleted.GetHashCode();
			hash = (hash * 397) ^ OpponentLossesPowerPoints.GetHashCode();
			// Each read message id is hashed by its own GetHashCode through the selector.
			hash = (hash * 397) ^ (ReadWallMessages != null ? UpdatableUtils.CalcHash(ReadWallMessages, i => i.GetHashCode()) : 0);
			hash = (hash * 397) ^ (AppliedWonderBonus != null ? AppliedWonderBonus.GetHashCode() : 0);
			return hash;
		}
	}

	public class UserAllianceInvitation
	{
		[Json("i")]
		public long AllianceId;

		[Json("u")]
		public long InviterUserId;

		[Json("d")]
		public DateTime Date;
	}

	public class UserAllianceRequest
	{
		[Json("i")]
		public long AllianceId;

		[Json("d")]
		public DateTime Date;
	}
}
