/*
 * Serialized clan data for a user, with ally queries and a merge step. The ally queries consider
 * only Normal members and read Members directly. Update copies incoming lists into the existing
 * ones in place and enqueues the matching wrapper event for each list that changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Json;

namespace Assets.Model.Base.Gameplay.Clan.Data
{
    public class UserClanData : IUpdatable<UserClanData>
    {
        [Json("m")]
        public List<ClanMember> Members;

        [Json("i")]
        public List<ClanInvitation> Invitations;

        /// <summary>
        /// Invited entries are excluded; this and the next two queries call methods on Members, so
        /// they need a non-null list.
        /// </summary>
        public List<ClanMember> GetAllies()
        {
            return this.Members.FindAll(cm => cm.State == ClanMemberState.Normal);
        }

        public int GetAlliesCount()
        {
            return this.Members.Count(cm => cm.State == ClanMemberState.Normal);
        }

        public Boolean IsAlly(long userId)
        {
            return this.Members.Exists(cm => cm.State == ClanMemberState.Normal && cm.UserId == userId);
        }

        public void Update(UserEditContext user, UserClanData other)
        {
            if (UpdatableUtils.IsDifferent(this.Members, other.Members))
            {
                // The contents are replaced in place rather than the list being reassigned, so
                // holders of this list reference see the new entries.
                this.Members.Clear();
                this.Members.AddRange(other.Members);

                user.Clan.MembersChanged.Enqueue();
            }
            // Invitations are compared and replaced independently of members, so a change to one
            // list raises only its own event.
            if (UpdatableUtils.IsDifferent(this.Invitations, other.Invitations))
            {
                this.Invitations.Clear();
                this.Invitations.AddRange(other.Invitations);

                user.Clan.InvitationsChanged.Enqueue();
            }
        }

        public int CalcHash()
        {
            // A null list contributes 0; the member hash is multiplied by 397 and xored with the
            // invitation hash, wrapping on overflow.
            unchecked
            {
                var hashCode = this.Members != null ? this.Members.GetHashCode() : 0;
                hashCode = (hashCode * 397) ^ (this.Invitations != null ? this.Invitations.GetHashCode() : 0);
                return hashCode;
            }
        }
    }
}
