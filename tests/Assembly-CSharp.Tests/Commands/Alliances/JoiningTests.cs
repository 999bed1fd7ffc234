/*
 * Drives the commands of a player outside an alliance against the scripted game server: search,
 * visit, fetch, join request and its cancellation, declining or accepting invitations, and academy
 * joins. KnowAlliance seeds AppModel.AllianceNotes by running a real AllianceGetNotesCmd, because
 * the visit, join-request, academy and fetch tests need the alliance's note before their command
 * will run. Several tests run a command twice, the second time after SetNextFault, to check that
 * the change made at once in the model is reversed when the server refuses. Call counts taken
 * before a command let a test prove that a refused command sent nothing at all.
 */
using System.Collections.Generic;
using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Gameplay.Alliances.Commands;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Xunit;
using static Assembly_CSharp.Tests.Commands.Alliances.AllianceCalls;

namespace Assembly_CSharp.Tests.Commands.Alliances
{
    /// <summary>
    /// A player outside an alliance finds one, looks at it, and asks to join it, or answers the
    /// invitations alliances sent.
    /// </summary>
    [Collection("Shared model state")]
    public class JoiningTests : IClassFixture<FreshStart>
    {
        /// <summary>
        /// The alliance's note, as the search or the note call brings it.
        /// </summary>
        private static void KnowAlliance(long id, string name, bool academy = false)
        {
            // Builds the reply the note call will get. For example, KnowAlliance(8106, "Cubs",
            // academy: true) yields [{'i':8106,'g':0,'a':'Cubs','y':{'e':true}}]. The name goes
            // under 'a', and the academy flag goes under 'y'.'e'.
            Answer("GetAllianceNotes", "[{'i':" + id + ",'g':0,'a':'" + name + "','y':{'e':" + (academy ? "true" : "false") + "}}]");
            // Asserting here makes a failed seed stop the test at its cause, rather than later as
            // a missing note.
            Assert.True(SignedInSession.Execute(() => new Assets.Model.Base.Gameplay.Alliances.Notes.AllianceGetNotesCmd(new List<long> { id })));
        }

        [Fact]
        public void TheSearchSendsTheUsersLevelAndPageAndKeepsTheFoundAlliancesNotes()
        {
            // The reply carries the found alliance ids under 'a' and their notes under 'n'. The
            // note is what the test reads back for name and member count.
            Answer("Alliance.FindAppropriateAlliances", "{'a':[{'a':8101}],'n':[{'i':8101,'g':0,'a':'Wolves','m':12}]}");

            // Level 7 goes out as 'l', 0 as 'f' and 20 as 'c'. The null argument is not checked.
            Assert.True(SignedInSession.Execute(() => new FindAppropriateAlliancesCmd(7, null, 0, 20)));

            var sent = Sent("Alliance.FindAppropriateAlliances");
            Assert.Equal(7, (int)sent["l"]);
            Assert.Equal(0, (int)sent["f"]);
            Assert.Equal(20, (int)sent["c"]);
            // AppModel is read inside SignedInSession.Run, as everywhere in these tests, rather
            // than directly from the test thread.
            var note = SignedInSession.Run(() => AppModel.AllianceNotes[8101]);
            Assert.Equal("Wolves", note.Name);
            Assert.Equal(12, note.MembersCount);
        }

        [Fact]
        public void AVisitCountsTheMembersIntoTheNoteAndFetchesTheNotesOfUsersItNames()
        {
            KnowAlliance(8102, "Bears");
            // The visit reply lists two members, 8901 and 8902, under 'd'.'m'.'m'. The command
            // both counts them into the note and asks the note service for their names.
            Answer("VisitAlliance", "{'i':8102,'n':'Bears','p':4,'d':{'m':{'m':[{'u':8901,'r':10},{'u':8902,'r':80}]},'w':{'k':[],'r':[]}}}");
            Answer("UserNoteManager.GetNotes", "{'u':[{'i':8901,'n':'Lead'},{'i':8902,'n':'Recruit'}],'a':[],'l':[]}");

            Assert.True(SignedInSession.Execute(() => new AllianceVisitCmd(8102)));

            // VisitAlliance's payload is the bare alliance id, not an object, so it is cast
            // directly.
            Assert.Equal(8102, (long)Sent("VisitAlliance"));
            // Sorting the sent ids makes the check independent of the order in which the command
            // collects them.
            Assert.Equal(new long[] { 8901, 8902 }, Sent("UserNoteManager.GetNotes")["u"].Select(t => (long)t).OrderBy(i => i));
            // KnowAlliance gave no member count, so the 2 here comes from counting the two members
            // in the visit reply.
            Assert.Equal(2, SignedInSession.Run(() => AppModel.AllianceNotes[8102].MembersCount));
            Assert.Equal("Recruit", SignedInSession.Run(() => AppModel.UserNotes[8902].UserName));
        }

        [Fact]
        public void AVisitOfAnAllianceWithoutANoteFailsWithoutACall()
        {
            // The count is taken first because other tests in the shared session may already have
            // called VisitAlliance. Only an unchanged count proves this command sent nothing.
            var calls = SignedInSession.Servers.Game.Calls.Count(c => c.Method == "VisitAlliance");

            // No test seeds a note for 8199, so the command must refuse before calling the server.
            Assert.False(SignedInSession.Execute(() => new AllianceVisitCmd(8199)));

            Assert.Equal(calls, SignedInSession.Servers.Game.Calls.Count(c => c.Method == "VisitAlliance"));
        }

        [Fact]
        public void AJoinRequestGoesToTheAlliancesSegmentAndIsKeptAmongTheUsersRequests()
        {
            KnowAlliance(8103, "Owls");
            // Starts from an empty request list, so the check below sees only 8103.
            Edit(u => u.RawGameData.AllianceData.Requests = new List<UserAllianceRequest>());
            Answer("Alliance.AddRequest", "{'r':{'i':8103}}");

            Assert.True(SignedInSession.Execute(() => new AddAllianceRequestCmd(8103)));

            // This call carries the alliance id under 'a', unlike the 'o' used by most other
            // calls.
            Assert.Equal(8103, (long)Sent("Alliance.AddRequest")["a"]);
            Assert.Equal(new long[] { 8103 }, Read(u => u.Alliance.UserAllainceRequests.Select(r => r.AllianceId).ToArray()));
            // A join request alone must not make the user a member, so UserAllianceId stays null.
            Assert.Null(Read(u => u.Alliance.UserAllianceId));
        }

        [Fact]
        public void ACancelledRequestLeavesAtOnceAndComesBackWhenTheServerRefuses()
        {
            // The same request object is used for both runs, so the refused cancel can put back
            // the very entry it removed.
            var request = new UserAllianceRequest { AllianceId = 8104 };
            Edit(u => u.RawGameData.AllianceData.Requests = new List<UserAllianceRequest> { request });

            // The first cancel succeeds, and the request must already be gone once Execute
            // returns.
            Assert.True(SignedInSession.Execute(() => new CancelAllianceRequestCmd(request)));
            Assert.Equal(8104, (long)Sent("Alliance.CancelRequest")["o"]);
            Assert.Empty(Read(u => u.Alliance.UserAllainceRequests.ToList()));

            // Puts the request back before the refused run. Without this, the second cancel would
            // find nothing to remove and the rollback check would prove nothing.
            Edit(u => u.Alliance.AddUserRequest(request));
            SignedInSession.SetNextFault("Alliance.CancelRequest", ErrorCode.Alliance_InvitationNotFound, "gone");
            Assert.False(SignedInSession.Execute(() => new CancelAllianceRequestCmd(request)));
            // After the refusal, the list is back to holding only 8104.
            Assert.Equal(new long[] { 8104 }, Read(u => u.Alliance.UserAllainceRequests.Select(r => r.AllianceId).ToArray()));
        }

        [Fact]
        public void ADeclinedInvitationLeavesAtOnceAndComesBackWhenTheServerRefuses()
        {
            var invitation = new UserAllianceInvitation { AllianceId = 8105, InviterUserId = 8905 };
            // Seeds exactly one invitation, so the empty check after declining it is meaningful.
            Edit(u => u.RawGameData.AllianceData.Invitations = new List<UserAllianceInvitation> { invitation });

            Assert.True(SignedInSession.Execute(() => new DeclineAllianceInvitationCmd(invitation)));
            Assert.Equal(8105, (long)Sent("Alliance.DeclineInvitation")["o"]);
            Assert.Empty(Read(u => u.Alliance.UserAllainceInvitations.ToList()));

            // Restores the invitation so the refused decline starts from a list that holds 8105.
            Edit(u => u.Alliance.AddUserInvitation(invitation));
            SignedInSession.SetNextFault("Alliance.DeclineInvitation", ErrorCode.Alliance_InvitationNotFound, "gone");
            Assert.False(SignedInSession.Execute(() => new DeclineAllianceInvitationCmd(invitation)));
            Assert.Equal(new long[] { 8105 }, Read(u => u.Alliance.UserAllainceInvitations.Select(i => i.AllianceId).ToArray()));
        }

        [Fact]
        public void AJoinToAnAcademyShowsItsProgressUntilTheServerRefuses()
        {
            KnowAlliance(8106, "Cubs", academy: true);
            // The command takes the note object itself, read back after KnowAlliance marked the
            // alliance as an academy.
            var note = SignedInSession.Run(() => AppModel.AllianceNotes[8106]);

            Assert.True(SignedInSession.Execute(() => new AllianceJoinAcademyCmd(note)));
            Assert.Equal(8106, (long)Sent("Alliance.JoinAcademy")["i"]);
            // The in-progress flag is set on success and stays set until something clears it.
            Assert.True(Read(u => u.Alliance.IsAcademyJoiningRequestInProgress));

            SignedInSession.SetNextFault("Alliance.JoinAcademy", ErrorCode.Alliance_InvitationNotFound, "full");
            Assert.False(SignedInSession.Execute(() => new AllianceJoinAcademyCmd(note)));
            // The refused join must clear the flag again.
            Assert.False(Read(u => u.Alliance.IsAcademyJoiningRequestInProgress));
        }

        [Fact]
        public void AnAcceptedInvitationLeavesTheListAndOnlyAnExistingOneIsSent()
        {
            // Seeds one invitation from alliance 8107, which is the only one the accept can match.
            Edit(u => u.RawGameData.AllianceData.Invitations = new List<UserAllianceInvitation> { new UserAllianceInvitation { AllianceId = 8107, InviterUserId = 8907 } });

            Assert.True(SignedInSession.Execute(() => new AcceptAllianceInvitationCmd(8107)));
            Assert.Equal(8107, (long)Sent("Alliance.AcceptInvitation")["o"]);
            Assert.Empty(Read(u => u.Alliance.UserAllainceInvitations.ToList()));

            // The invitation was consumed by the first accept. The second accept of 8107 must fail
            // locally and add no call to the count taken here.
            var calls = SignedInSession.Servers.Game.Calls.Count(c => c.Method == "Alliance.AcceptInvitation");
            Assert.False(SignedInSession.Execute(() => new AcceptAllianceInvitationCmd(8107)));
            Assert.Equal(calls, SignedInSession.Servers.Game.Calls.Count(c => c.Method == "Alliance.AcceptInvitation"));
        }

        [Fact]
        public void AJoinToARandomAcademyLeavesTheChoiceToTheServer()
        {
            Assert.True(SignedInSession.Execute(() => new AllianceJoinRandomAcademyCmd()));

            // The command takes no alliance, so the test only checks that the call went out, not
            // what it carried.
            Assert.NotNull(SignedInSession.LastCall("Alliance.JoinRandomAcademy"));
        }

        [Fact]
        public void AnAllianceFetchedKeepsTheNotesOfItsUsers()
        {
            KnowAlliance(8108, "Foxes");
            // The GetAlliance reply includes a user note under 'u'. The test checks that this note
            // lands in AppModel.UserNotes.
            Answer("GetAlliance", "{'i':8108,'n':'Foxes','d':{},'u':[{'i':8908,'g':0,'n':'Fox'}]}");

            Assert.True(SignedInSession.Execute(() => new GetAllianceCmd(8108)));

            // GetAlliance's payload is the bare alliance id.
            Assert.Equal(8108, (long)Sent("GetAlliance"));
            Assert.Equal("Fox", SignedInSession.Run(() => AppModel.UserNotes[8908].UserName));
        }
    }
}
