using System.Collections.Generic;
using Json;

namespace Assets.Model.Base.Gameplay.Invitation
{
    /// <summary>
    /// Invitation state as sent by the server; Update copies every field and shares the lists
    /// instead of merging them.
    /// </summary>
    public class UserInvitationData : IUpdatable<UserInvitationData>
    {
        [JsonAttribute("s")]
        public List<SocialInvitation> SentInvitations;

        [JsonAttribute("a")]
        public List<SocialInvitation> AcceptedInvitations;

        [JsonAttribute("r")]
        public List<SocialInvitation> ReachedLevelInvitations;

        [JsonAttribute("i")]
        public int InvitedUserCount;

        [JsonAttribute("e")]
        public bool EligibleForInvitationBonus;

        [JsonAttribute("l")]
        public bool InvitedByLink;

        [JsonAttribute("c")]
        public int ConstructionBlockCount;

        public void Update(UserEditContext user, UserInvitationData other)
        {
            SentInvitations = other.SentInvitations;
            AcceptedInvitations = other.AcceptedInvitations;
            ReachedLevelInvitations = other.ReachedLevelInvitations;
            InvitedUserCount = other.InvitedUserCount;
            EligibleForInvitationBonus = other.EligibleForInvitationBonus;
            InvitedByLink = other.InvitedByLink;
            ConstructionBlockCount = other.ConstructionBlockCount;
        }

        /// <summary>
        /// Field hashes are folded in order with 397; lists hash by element order, and a null list
        /// contributes 0.
        /// </summary>
        public int CalcHash()
        {
            int it = InvitedUserCount;
            it = it * 397 ^ InvitedByLink.GetHashCode();
            it = it * 397 ^ EligibleForInvitationBonus.GetHashCode();
            it = it * 397 ^ SentInvitations.CalcHash(c => c.GetHashCode());
            it = it * 397 ^ AcceptedInvitations.CalcHash(c => c.GetHashCode());
            it = it * 397 ^ ReachedLevelInvitations.CalcHash(c => c.GetHashCode());
            it = it * 397 ^ ConstructionBlockCount.GetHashCode();
            return it;
        }
    }
}
