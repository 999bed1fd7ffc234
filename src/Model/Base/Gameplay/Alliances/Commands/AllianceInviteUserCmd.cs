/*
 * Invites a user into the alliance. The server returns an invitation, a member, or both, and each
 * non-null part is added to Membership.
 */
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Alliances.Commands
{
    public class AllianceInviteUserCmd : AllianceCmd<long, AllianceInviteUserCmd.Output>
    {
        public AllianceInviteUserCmd(long userId)
        {
            Init("Alliance.InviteUser",userId);
        }

        protected override void OnOkPartial(Output output)
        {
            using (var user = AppModel.EditUser())
            {
                if (output.Invitation != null)
                {
                    user.Alliance.Membership.AddInvitation(output.Invitation);
                }

                if (output.Member != null)
                {
                    user.Alliance.Membership.AddMember(output.Member);
                }
            }
        }

        protected override void OnOkFull(Output output)
        {
            // Do nothing, override to suppress default behaviour
        }

        public class Output
        {
            [JsonAttribute("i")]
            public AllianceInvitation Invitation;

            [JsonAttribute("m")]
            public AllianceMember Member;
        }
    }
}
