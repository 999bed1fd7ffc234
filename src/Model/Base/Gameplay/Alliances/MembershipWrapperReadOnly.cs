/*
 * Gives a read-only view over alliance membership: limits, settings, members, received requests
 * and sent invitations, plus three change events for listeners. InitImpl must run first to bind
 * MembershipData from the alliance's game data; until then every member that reads it throws
 * NullReferenceException. The collections are read-only wrappers over the live lists, so later
 * changes show through.
 */
using System.Collections.ObjectModel;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Common.Settings;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Network.GameServer.Dto;

namespace Assets.Model.Base.Gameplay.Alliances
{
	public abstract class MembershipWrapperReadOnly : IAllianceWrapper
	{
		protected AllianceMembershipData MembershipData;

		public UserEvent MembersChanged = new UserEvent("Membership.MembersChanged");

		public UserEvent RequestsChanged = new UserEvent("Membership.RequestsChanged");

		public UserEvent InvitationsChanged = new UserEvent("Membership.InvitationsChanged");

		void IAllianceWrapper.InitImpl(UserAllianceData userAlliance, Alliance alliance)
		{
			MembershipData = alliance.GameData.MembershipData.MustBeUpdatable();
		}

		public int MembersLimit
		{
			get
			{
				return MembershipData.MembersLimit;
			}
		}

		public bool NewMembersEnabled
		{
			get
			{
				return MembershipData.NewMembersEnabled;
			}
		}

		public int? RequiredMemberLevel
		{
			get
			{
				return MembershipData.RequiredMemberLevel;
			}
		}

		public Language Language
		{
			get
			{
				return MembershipData.Language;
			}
		}

		public ReadOnlyCollection<AllianceMember> Members
		{
			get
			{
				return MembershipData.Members.AsReadOnly();
			}
		}

		public ReadOnlyCollection<AllianceRequest> Requests
		{
			get
			{
				return MembershipData.RequestsReceived.AsReadOnly();
			}
		}

		public ReadOnlyCollection<AllianceInvitation> Invitations
		{
			get
			{
				return MembershipData.InvitationsSent.AsReadOnly();
			}
		}

		public AllianceMember GetMember(long userId)
		{
			AllianceMember result;
			// Looks the user up in the id map instead of scanning Members. An unknown id returns
			// null, because TryGetValue sets the out value to its default.
			MembershipData.IdToMembersMapping.TryGetValue(userId, out result);
			return result;
		}
	}
}
