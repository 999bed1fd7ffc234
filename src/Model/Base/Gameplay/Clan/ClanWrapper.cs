/*
 * Keeps a user's clan roster and incoming invitations in the user's game data, and raises change
 * events when they change. ClanWrapperReadOnly reads the lists and hands back throwaway empty
 * lists while the data is absent. ClanWrapper first calls InitIdNeeded to create any missing
 * containers, then edits the stored lists in place. Members holds both invited and normal entries,
 * and the member cap counts all of them. Each edit that changes something enqueues MembersChanged
 * or InvitationsChanged.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Gameplay.Clan.Data;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Gameplay.Users.Data;

namespace Assets.Model.Base.Gameplay.Clan
{
    public class ClanWrapperReadOnly
    {
        protected UserGameData GameData;
        protected UserWrapper Wrapper;

        /// <summary>
        /// Enqueued by ClanWrapper when it edits the roster, and by UserClanData.Update when
        /// incoming data replaces the roster.
        /// </summary>
        public UserEvent MembersChanged = new UserEvent("Clan.MembersChanged");

        public UserEvent InvitationsChanged = new UserEvent("Clan.InvitationsChanged");

        public ClanWrapperReadOnly(User user, UserWrapper userWrapper)
        {
            this.GameData = user.GameData.MustBeUpdatable();
            this.Wrapper = userWrapper;
        }

        public bool CanAddMember
        {
            get
            {
                // Counts every entry, invited or normal, against NumberOfAllies; with a cap of 5,
                // three allies plus two pending invites already give false.
                return this.Members.Count < this.GameData.ConstructionData.NumberOfAllies;
            }
        }

        public ClanMember GetById(long id)
        {
            // Returns null when the clan data or its member list is absent; otherwise a linear
            // scan returns the first entry with a matching user id.
            if (this.GameData.ClanData == null || this.GameData.ClanData.Members == null)
            {
                return null;
            }
            for (int i = 0; i < this.Members.Count; i++)
            {
                ClanMember member = this.Members[i];
                if (member.UserId == id)
                {
                    return member;
                }
            }
            return null;
        }

        /// <summary>
        /// While the data is missing, each call returns a new empty list, so anything added to it
        /// is lost; mutators call InitIdNeeded first so they get the stored list.
        /// </summary>
        public List<ClanMember> Members
        {
            get
            {
                if (this.GameData.ClanData == null || this.GameData.ClanData.Members == null)
                {
                    return new List<ClanMember>();
                }
                return this.GameData.ClanData.Members;
            }
        }

        public List<ClanInvitation> Invitations
        {
            get
            {
                if (this.GameData.ClanData == null || this.GameData.ClanData.Invitations == null)
                {
                    return new List<ClanInvitation>();
                }
                return this.GameData.ClanData.Invitations;
            }
        }
    }

    public class ClanWrapper : ClanWrapperReadOnly
    {
        public ClanWrapper(User user, UserWrapper userWrapper)
            : base(user, userWrapper)
        {
        }

        /// <summary>
        /// Creates the clan data and both lists when missing, so later Members and Invitations
        /// reads return the stored lists rather than throwaway ones.
        /// </summary>
        private void InitIdNeeded()
        {
            if (this.GameData.ClanData == null)
            {
                this.GameData.ClanData = new UserClanData();
            }
            if (this.GameData.ClanData.Members == null)
            {
                this.GameData.ClanData.Members = new List<ClanMember>();
            }
            if (this.GameData.ClanData.Invitations == null)
            {
                this.GameData.ClanData.Invitations = new List<ClanInvitation>();
            }
        }

        /// <summary>
        /// If the user is already present in a non-Normal state, returns that entry unchanged; if
        /// they are already a Normal member, returns null; otherwise returns a newly added entry.
        /// </summary>
        public ClanMember AddMember(long memberUserId, ClanMemberState memberState)
        {
            this.InitIdNeeded();
            ClanMember clanMember = this.Members.Find(m => m.UserId == memberUserId);
            if (clanMember != null)
            {
                if (clanMember.State == ClanMemberState.Normal)
                {
                    clanMember = null;
                }
            }
            else
            {
                // The cap is checked only for new entries; reaching it throws ClientLogicException
                // before anything is added.
                if (!this.CanAddMember)
                {
                    throw new ClientLogicException(ErrorCode.Alliance_MembersLimitReached, "Rise your consulate level");
                }
                clanMember = new ClanMember { UserId = memberUserId, State = memberState };
                this.Members.Add(clanMember);
                this.MembersChanged.Enqueue();
                // Passes the count of Normal members only, so adding an Invited entry reports an
                // unchanged ally count.
                this.Wrapper.Stats.ClanAccepted(this.GameData.ClanData.GetAlliesCount());
            }
            return clanMember;
        }

        public bool RemoveInvitation(long inviterUserId)
        {
            this.InitIdNeeded();
            // RemoveAll drops every invitation from that inviter; a zero result means nothing
            // changed, so no event is raised.
            if (this.Invitations.RemoveAll(i => i.InviterUserId == inviterUserId) == 0)
            {
                return false;
            }

            this.InvitationsChanged.Enqueue();
            return true;
        }

        public bool RemoveMember(long userId)
        {
            this.InitIdNeeded();
            // Removes every entry for the user whatever its state, and raises MembersChanged only
            // if at least one was removed.
            if (this.Members.RemoveAll(i => i.UserId == userId) == 0)
            {
                return false;
            }
            this.MembersChanged.Enqueue();
            return true;
        }
    }
}
