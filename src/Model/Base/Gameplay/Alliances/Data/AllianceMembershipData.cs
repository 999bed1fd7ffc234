/*
 * Alliance membership data with a lazily built map from user ID to member. Update refills the
 * member list only when UpdatableUtils reports a difference, drops the cached map so that it is
 * rebuilt, and queues change events. GetLeader and GetMoblizersCount read the current list and
 * history.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Common.Settings;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Alliances.Data
{
	public class AllianceInvitation
	{
		[JsonAttribute("u")]
		public long UserId;
		[JsonAttribute("i")]
		public long InviterUserId;
		[JsonAttribute("d")]
		public DateTime Date;
	}

	public class AllianceMember
	{
		[JsonAttribute("u")]
		public long UserId;
		[JsonAttribute("r")]
		public AllianceMemberRankId RankId;
		[JsonAttribute(".t")]
		public DateTime? RankSetDate;
		[JsonAttribute("c")]
		public bool CanUseAntigen;
		[JsonAttribute("d")]
		public bool CanMakeDiplomaticDecision;
		[JsonAttribute("l")]
		public DateTime? LastVisitDate;
		[JsonAttribute("w")]
		public DateTime? StatsTime;
		[JsonAttribute("j")]
		public DateTime? JoinDate;
		[JsonAttribute("m")]
		public Map.MapPos MapPos;
		[JsonAttribute("z")]
		public AllianceUserTroopsStats UserTroopsStats;
		[JsonAttribute("y")]
		public AllianceUserTroopsStats UserTroopsStatsLastWeek;

		/// <summary>
		/// Combines UserId and RankId with multiply-by-397 and XOR, with wrapping allowed. Two
		/// members with the same user and rank hash equally.
		/// </summary>
		public override int GetHashCode()
		{
			int hashCode = UserId.GetHashCode();
			unchecked
			{
				hashCode = (hashCode * 397) ^ RankId.GetHashCode();
			}
			return hashCode;
		}
	}

	public class AllianceMembershipData : IUpdatable<AllianceMembershipData>
	{
		[JsonAttribute("m")]
		public List<AllianceMember> Members;
		[JsonAttribute("l")]
		public int MembersLimit;
		[JsonAttribute("n")]
		public bool NewMembersEnabled;
		[JsonAttribute("r")]
		public int? RequiredMemberLevel;
		[JsonAttribute("mc")]
		public int MobilizersCount;
		[JsonAttribute("mm")]
		public int MembersAddedByMobilizersCnt;
		[JsonAttribute("mh")]
		public List<MobilizerHistory> MobilizersHistory;
		[JsonAttribute("a")]
		public Language Language;
		[JsonAttribute("j")]
        public int AllianceMembersLevel;
		[JsonAttribute("c")]
		public List<AllianceRequest> RequestsReceived;
		[JsonAttribute("i")]
		public List<AllianceInvitation> InvitationsSent;
		[JsonAttribute("s")]
		public List<int> AllowedToSeeTroopsStats;
		[JsonAttribute("d")]
		public Dictionary<long, DateTime> RemovedMembers;
		[JsonAttribute("u")]
		public DateTime? LastTimeMembersUpdated;

		/// <summary>
		/// Not serialized, and built on first access. It has to be set to null whenever Members
		/// changes, as Update does, or it keeps returning stale members.
		/// </summary>
		[JsonSkip]
		private Dictionary<long, AllianceMember> _idToMembersMapping;

		[JsonSkip]
		public Dictionary<long, AllianceMember> IdToMembersMapping
		{
			get
			{
				// Builds the map from Members. A repeated UserId keeps the later member, and a
				// null Members list throws during the foreach.
				if (_idToMembersMapping == null)
				{
					_idToMembersMapping = new Dictionary<long, AllianceMember>();
					foreach (AllianceMember member in Members)
					{
						_idToMembersMapping[member.UserId] = member;
					}
				}
				return _idToMembersMapping;
			}
		}

		/// <summary>
		/// Returns the first Leader in list order, or null when the list has none.
		/// </summary>
		public AllianceMember GetLeader()
		{
			foreach (var member in Members)
			{
				if (member.RankId == AllianceMemberRankId.Leader)
				{
					return member;
				}
			}
			return null;
        }

        /// <summary>
        /// Adds up MobilizersCount over the history entries. It returns 0 for a null history, and
        /// the sum is also 0 for an empty one.
        /// </summary>
        public int GetMoblizersCount()
        {
            if (MobilizersHistory == null)
            {
                return 0;
            }
            return MobilizersHistory.Sum( mobilizerHistory => mobilizerHistory.MobilizersCount);
        }

		public void Update(UserEditContext user, AllianceMembershipData other)
		{
			// Clears and refills the existing list in place, so the Members object itself is kept.
			// The cache is reset and MembersChanged is queued only on a difference.
			if (UpdatableUtils.IsDifferent(Members, other.Members))
			{
				Members.Clear();
				Members.AddRange(other.Members);
				_idToMembersMapping = null;

				user.Alliance.Membership.MembersChanged.Enqueue();
			}

			// The remaining fields and lists take other's values, with lists assigned by
			// reference.
			MembersLimit = other.MembersLimit;
			NewMembersEnabled = other.NewMembersEnabled;
			RequiredMemberLevel = other.RequiredMemberLevel;
			MobilizersCount = other.MobilizersCount;
			MembersAddedByMobilizersCnt = other.MembersAddedByMobilizersCnt;
			MobilizersHistory = other.MobilizersHistory;
			Language = other.Language;
			AllianceMembersLevel = other.AllianceMembersLevel;
			RequestsReceived = other.RequestsReceived;
			InvitationsSent = other.InvitationsSent;
			AllowedToSeeTroopsStats = other.AllowedToSeeTroopsStats;
			RemovedMembers = other.RemovedMembers;
			LastTimeMembersUpdated = other.LastTimeMembersUpdated;

			// These two events are queued on every Update, whether or not the requests or
			// invitations changed.
			user.Alliance.Membership.RequestsChanged.Enqueue();
			user.Alliance.Membership.InvitationsChanged.Enqueue();
		}

		public int CalcHash()
		{
			return 0; 
		}
	}
}
