using System;
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Gameplay.Users.Data;

namespace Assets.Model.Base.Gameplay.Invitation
{
    /// <summary>
    /// Read-only view over the user's invitation data; most getters need InvitationData to be
    /// non-null.
    /// </summary>
    public abstract class InvitationWrapperReadOnly
    {
        protected UserGameData GameData;

        protected InvitationWrapperReadOnly(User user)
        {
            GameData = user.GameData.MustBeUpdatable();
        }

        /// <summary>
        /// Minimum gap before the same person can be invited again, checked against the stored
        /// invitation Date.
        /// </summary>
        public static TimeSpan SendInviteToSamePersonTimeout = TimeSpan.FromHours(24.0);

        //Sent invitations 
        public IEnumerable<SocialInvitation> SentInvitations
        {
            get { return GameData.InvitationData.SentInvitations; }
        }

        public IEnumerable<SocialInvitation> AcceptedInvitations
        {
            get { return GameData.InvitationData.AcceptedInvitations; }
        }

        public IEnumerable<SocialInvitation> ReachedLevelInvitations
        {
            get { return GameData.InvitationData.ReachedLevelInvitations; }
        }

        /// <summary>
        /// True when there is invitation data.
        /// </summary>
        public bool HasData { get { return GameData.InvitationData != null; } }

        public int InvitedUserCount
        {
            get { return GameData.InvitationData.InvitedUserCount; }
        }

        public bool EligibleForInvitationBonus
        {
            get { return GameData.InvitationData.EligibleForInvitationBonus; }
        }

        public bool InvitedByLink
        {
            get { return GameData.InvitationData.InvitedByLink; }
        }

        public int ConstructionBlocks
        {
            get { return GameData.InvitationData.ConstructionBlockCount; }
        }
    }

    public class InvitationWrapper : InvitationWrapperReadOnly
    {
        public InvitationWrapper(User user) : base(user) { }

        //Sent invitations
        public new List<SocialInvitation> SentInvitations
        {
            get { return GameData.InvitationData.SentInvitations; }
        }

        public new int ConstructionBlocks
        {
            get { return GameData.InvitationData.ConstructionBlockCount; }
            set
            {
                // Setting the count is the one place that creates the invitation data when it is
                // missing.
                if (GameData.InvitationData == null)
                {
                    GameData.InvitationData = new UserInvitationData();
                }

                GameData.InvitationData.ConstructionBlockCount = value;
            }
        }

        public void Update(UserInvitationData invitationData)
        {
            // Takes the server copy wholesale, replacing the sent list by reference.
            GameData.InvitationData.Update(UserEditContext.Current, invitationData);
        }
    }
}
