/*
 * Checks the clan and social-invitation commands against a scripted game server. Each test seeds
 * the user model through Edit, runs one command through SignedInSession.Execute, then checks both
 * the payload that Sent reads back for that server method and the model afterwards through Read.
 * The social-invitation test depends on call order: the first send succeeds against the answer
 * scripted by Answer, and only then does SetNextFault make the following send fail, so the test
 * can see the model roll back. xUnit never runs classes that share the "Shared model state"
 * collection in parallel, which matters because they all touch one session.
 */
using System.Collections.Generic;
using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Gameplay.Clan.Commands;
using Assets.Model.Base.Gameplay.Clan.Data;
using Assets.Model.Base.Gameplay.Invitation;
using Xunit;
using static Assembly_CSharp.Tests.Commands.Alliances.AllianceCalls;

namespace Assembly_CSharp.Tests.Commands.Alliances
{
    /// <summary>
    /// The user's allies among players (his clan) and the friends he invites from his social
    /// network.
    /// </summary>
    [Collection("Shared model state")]
    public class ClanTests : IClassFixture<FreshStart>
    {
        [Fact]
        public void AnInvitedUserIsListedAsInvited()
        {
            // Sets the allies count to 5 before inviting, so the invite runs with room for allies
            // in the model.
            Edit(u => u.RawGameData.ConstructionData.NumberOfAllies = 5);

            Assert.True(SignedInSession.Execute(() => new ClanInviteCmd(8951)));

            // The invited user's id travels as the bare value under "o".
            Assert.Equal(8951, (long)Sent("Clan.Invite")["o"]);
            Assert.Equal(ClanMemberState.Invited, Read(u => u.Clan.GetById(8951).State));
        }

        [Fact]
        public void AnAcceptedInvitationMakesTheInviterAnAlly()
        {
            Edit(u =>
            {
                u.RawGameData.ConstructionData.NumberOfAllies = 5;
                // Replaces the clan data with no members and exactly one invitation, from 8952.
                // Accept then has a matching invitation to consume, and the empty-invitations
                // check below can only pass if that one entry was removed.
                u.RawGameData.ClanData = new UserClanData { Members = new List<ClanMember>(), Invitations = new List<ClanInvitation> { new ClanInvitation { InviterUserId = 8952 } } };
            });

            Assert.True(SignedInSession.Execute(() => new ClanAcceptCmd(8952)));

            Assert.Equal(8952, (long)Sent("Clan.Accept")["o"]);
            Assert.Empty(Read(u => u.Clan.Invitations.ToList()));
            Assert.Equal(ClanMemberState.Normal, Read(u => u.Clan.GetById(8952).State));
        }

        [Fact]
        public void ASocialInvitationIsKeptAtOnceAndTakenBackWhenTheServerRefuses()
        {
            // Starts from an empty sent list, so the counts below come only from this test.
            Edit(u => u.RawGameData.InvitationData = new UserInvitationData { SentInvitations = new List<SocialInvitation>() });
            // The scripted reply names only "s1". After the first send, the model should therefore
            // hold exactly one invited user.
            Answer("SendSocialInvitation", "{'i':{'s':[{'i':'s1','n':'Ann'}],'i':1}}");

            Assert.True(SignedInSession.Execute(() => new SendSocialInvitationCmd(new SocialInvitation { UserSocialId = "s1", Name = "Ann" })));
            Assert.Equal("s1", (string)Sent("SendSocialInvitation")["o"][0]["i"]);
            Assert.Equal(1, Read(u => u.Invitation.InvitedUserCount));

            // Makes the second send fail. Execute then returns false, and the list must still hold
            // only "s1": the "s2" entry kept at once is taken back.
            SignedInSession.SetNextFault("SendSocialInvitation", ErrorCode.Generic_ObjectNotFound, "refused");
            Assert.False(SignedInSession.Execute(() => new SendSocialInvitationCmd(new SocialInvitation { UserSocialId = "s2", Name = "Bea" })));
            Assert.Equal(new[] { "s1" }, Read(u => u.Invitation.SentInvitations.Select(i => i.UserSocialId).ToArray()));
        }
    }
}
