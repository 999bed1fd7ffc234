using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Invitation
{
    /// <summary>
    /// Sends social invitations and records them locally before the server replies; Undo rolls the
    /// local changes back.
    /// </summary>
    public class SendSocialInvitationCmd : UserEditCmd<SocialInvitation[], SendSocialInvitationCmd.Output>
    {
        private List<InvitationInfo>_sentInvites;

        public SendSocialInvitationCmd(params SocialInvitation[] invitations)
        {
            EventCategory = EventCategory.Social;
            Init("SendSocialInvitation", invitations);
        }

        protected override void Validate(UserReadContext user, SocialInvitation[] input)
        {
            // Validate fills the list that PreEdit and Undo later walk, so it must run first for
            // each execution.
            _sentInvites = new List<InvitationInfo>();

            var currentTime = user.Normalization.Time;
             // Проверяем доступность заявок на основе таймера
            foreach (var sentInvitation in input)
            {
                // A previous invite matches by social id, so only the same person counts as
                // already invited.
                var invitation = user.Invitation.SentInvitations.FirstOrDefault(f => f.UserSocialId == sentInvitation.UserSocialId);
                if (invitation != null)
                {
                    var dt = invitation.Date;
                    // Invites sent again inside the timeout are skipped silently; only when all
                    // are skipped does the command fail.
                    if (currentTime - dt < InvitationWrapperReadOnly.SendInviteToSamePersonTimeout)
                        continue;
                }

                // The input object is stamped, so a new entry added in PreEdit already carries the
                // send time.
                sentInvitation.Date = currentTime;
                _sentInvites.Add(
                    new InvitationInfo()
                    {
                        Invitation = sentInvitation
                    });
            }

            if (_sentInvites.Count == 0)
                throw new ClientLogicException("Invite to a user has been already sent");
        }

        protected override void PreEdit(UserEditContext user, SocialInvitation[] input)
        {
            foreach (var info in _sentInvites)
            {
                var existing = user.Invitation.SentInvitations.Find(f => f.UserSocialId == info.Invitation.UserSocialId);
                if (existing == null)
                {
                    user.Invitation.SentInvitations.Add(info.Invitation);
                    continue;
                }

                // Keeping the old date lets Undo restore it; a null OldTime marks an entry that
                // PreEdit added.
                info.OldTime = existing.Date;
                existing.Date = user.Normalization.Time;
            }
        }

        protected override void Edit(UserEditContext user, SocialInvitation[] input, Output output)
        {
            user.Invitation.Update(output.InvitationData);
        }

        protected override bool Undo(UserEditContext user, SocialInvitation[] input)
        {
            foreach (var info in _sentInvites)
            {
                if (info.OldTime == null)
                {
                    // Entries that PreEdit added are removed by reference.
                    user.Invitation.SentInvitations.Remove(info.Invitation);
                    continue;
                }

                var existing = user.Invitation.SentInvitations.Find(f => f.UserSocialId == info.Invitation.UserSocialId);

                if (existing != null)
                    existing.Date = info.OldTime;
            }

            return false;
        }

        public class Output
        {
            [JsonAttribute("i")]
            public UserInvitationData InvitationData;
        }

        public class InvitationInfo
        {
            public SocialInvitation Invitation;
            public DateTime? OldTime;
        }
    }
}
