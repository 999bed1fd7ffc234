/*
 * Runs the leader's commands on an alliance that the OwnAlliance fixture creates once for the
 * whole class, then checks each command's payload through Sent and the resulting model through
 * Read. The tests expect the fixture's alliance to already hold members 8911 and 8912, requests
 * from 8921 and 8922, an invitation of 8931, wall posts 4 and 5, and relations with alliances 8251
 * to 8256. Every test changes that one shared alliance, and xUnit picks the order in which they
 * run, so a test that changes lasting state, such as ranks, must restore it. Paid commands are
 * checked twice: the charge made at once on success, and the refund or kept charge after a fault.
 */
using System.Collections.Generic;
using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Common.Settings;
using Assets.Model.Base.Gameplay.Achievements;
using Assets.Model.Base.Gameplay.Alliances.Commands;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Chat;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Troops;
using Xunit;
using static Assembly_CSharp.Tests.Commands.Alliances.AllianceCalls;

namespace Assembly_CSharp.Tests.Commands.Alliances
{
    /// <summary>
    /// The leader of an alliance runs it: its members, requests and invitations, its settings and
    /// wall, and its relations with other alliances.
    /// </summary>
    [Collection("Shared model state")]
    public class OwnAllianceTests : IClassFixture<OwnAlliance>
    {
        /// <summary>
        /// xUnit builds one OwnAlliance for the whole class and hands it to every test through the
        /// constructor. Its state, such as GoldPaid, is therefore the same object in each test.
        /// </summary>
        private readonly OwnAlliance _alliance;

        public OwnAllianceTests(OwnAlliance alliance)
        {
            _alliance = alliance;
        }

        [Fact]
        public void ACreatedAllianceMakesTheUserItsLeaderAndIsLoadedWithItsMembersNotes()
        {
            // CreateAlliance and the GetAlliance after it were sent while the fixture was being
            // built, not by this test.
            var sent = Sent("CreateAlliance")["o"];
            Assert.Equal("Wolves", (string)sent["n"]);
            Assert.Equal("1_2_3", (string)sent["f"]);
            Assert.Equal(OwnAlliance.Id, (long)Sent("GetAlliance"));

            Assert.Equal(OwnAlliance.Id, Read(u => u.Alliance.UserAllianceId));
            Assert.Equal(AllianceMemberRankId.Leader, Read(u => u.Alliance.UserRankId));
            // The gold the fixture paid must equal the static creation price.
            Assert.Equal(SignedInSession.Run(() => StaticData.Current.AllianceData.AllianceCreationGoldMoneyPrice), _alliance.GoldPaid);
            Assert.True(Read(u => u.Alliance.IsAllianceLead));
            Assert.Equal("Wolves", Read(u => u.Alliance.Name));
            // Member 8912's note must have arrived together with the alliance.
            Assert.Equal("Bob", SignedInSession.Run(() => AppModel.UserNotes[8912].UserName));
        }

        [Fact]
        public void AnAcceptedRequestMakesItsSenderAMember()
        {
            // Takes the request from the model itself, so the command works on the entry it has to
            // remove.
            var request = Read(u => u.Alliance.Membership.Requests.First(r => r.UserId == 8921));
            // The reply's member entry is the one the test then finds under 8921 with rank
            // Trainee.
            Answer("Alliance.AcceptRequest", "{'u':8921,'r':90}");

            Assert.True(SignedInSession.Execute(() => new AcceptAllianceRequestCmd(request)));

            var sent = Sent("Alliance.AcceptRequest");
            // 'i' carries the alliance id and 'o' the user whose request is accepted.
            Assert.Equal(OwnAlliance.Id, (long)sent["i"]);
            Assert.Equal(8921, (long)sent["o"]);
            Assert.DoesNotContain(Read(u => u.Alliance.Membership.Requests.ToList()), r => r.UserId == 8921);
            Assert.Equal(AllianceMemberRankId.Trainee, Read(u => u.Alliance.GetMember(8921).RankId));
        }

        [Fact]
        public void ADeclinedRequestLeavesTheList()
        {
            var request = Read(u => u.Alliance.Membership.Requests.First(r => r.UserId == 8922));

            Assert.True(SignedInSession.Execute(() => new DeclineAllianceRequestCmd(request)));

            Assert.Equal(8922, (long)Sent("Alliance.DeclineRequest")["o"]);
            Assert.DoesNotContain(Read(u => u.Alliance.Membership.Requests.ToList()), r => r.UserId == 8922);
        }

        [Fact]
        public void DecliningAllRequestsEmptiesTheList()
        {
            // Declining everything sends only the alliance id. The local list must be empty
            // afterwards.
            Assert.True(SignedInSession.Execute(() => new DeclineAllAllianceRequestsCmd()));

            Assert.Equal(OwnAlliance.Id, (long)Sent("Alliance.DeclineAllRequests")["i"]);
            Assert.Empty(Read(u => u.Alliance.Membership.Requests.ToList()));
        }

        [Fact]
        public void AnInvitedUserIsListedAsInvitedOrAsAMemberWhenHeJoinedAtOnce()
        {
            // The user's own id is used to check that the invitation records him as its inviter.
            var me = SignedInSession.Run(() => AppModel.UserId);
            // The two replies exercise the two possible answers. An 'i' entry means an invitation
            // to list, while an 'm' entry means the user joined at once and becomes a member.
            Answer("Alliance.InviteUser", "{'i':{'u':8933,'i':" + me + "}}");
            Assert.True(SignedInSession.Execute(() => new AllianceInviteUserCmd(8933)));
            Assert.Equal(8933, (long)Sent("Alliance.InviteUser")["o"]);
            Assert.Contains(Read(u => u.Alliance.Membership.Invitations.ToList()), i => i.UserId == 8933 && i.InviterUserId == me);

            Answer("Alliance.InviteUser", "{'m':{'u':8934,'r':90}}");
            Assert.True(SignedInSession.Execute(() => new AllianceInviteUserCmd(8934)));
            // The second reply carried a member rather than an invitation, so 8934 must be found
            // among the members.
            Assert.NotNull(Read(u => u.Alliance.GetMember(8934)));
        }

        [Fact]
        public void ACancelledInvitationLeavesTheList()
        {
            // The invitation object is taken from the model, so the command removes that exact
            // entry.
            var invitation = Read(u => u.Alliance.Membership.Invitations.First(i => i.UserId == 8931));

            Assert.True(SignedInSession.Execute(() => new CancelAllianceInvitationCmd(invitation)));

            Assert.Equal(8931, (long)Sent("Alliance.CancelInvitation")["o"]);
            Assert.DoesNotContain(Read(u => u.Alliance.Membership.Invitations.ToList()), i => i.UserId == 8931);
        }

        [Fact]
        public void ARemovedMemberLeavesTheAlliance()
        {
            // The member object is taken from the model and passed to the command whole.
            var member = Read(u => u.Alliance.GetMember(8912));

            Assert.True(SignedInSession.Execute(() => new RemoveFromAllianceCmd(member)));

            Assert.Equal(8912, (long)Sent("Alliance.RemoveFromAlliance")["o"]);
            Assert.DoesNotContain(Read(u => u.Alliance.Membership.Members.ToList()), m => m.UserId == 8912);
            // After removal, the member is gone both from the members list and from the GetMember
            // lookup.
            Assert.Null(Read(u => u.Alliance.GetMember(8912)));
        }

        [Fact]
        public void GivingTheLeadAwayMakesTheLeaderADeputy()
        {
            // The finally block restores the ranks even when an assertion fails. Later tests in
            // this class share the fixture and expect the user to be Leader and 8911 to be
            // Recruit.
            try
            {
                Assert.True(SignedInSession.Execute(() => new ChangeRankCmd(8911, AllianceMemberRankId.Leader)));

                // The rank change goes under 'o', with the user as 'u' and the rank as its int
                // under 'r'.
                var sent = Sent("Alliance.ChangeRank")["o"];
                Assert.Equal(8911, (long)sent["u"]);
                Assert.Equal((int)AllianceMemberRankId.Leader, (int)sent["r"]);
                Assert.Equal(AllianceMemberRankId.Leader, Read(u => u.Alliance.GetMember(8911).RankId));
                // The new leader also gains CanUseAntigen, and the user's note of 8911 shows the
                // new rank.
                Assert.True(Read(u => u.Alliance.GetMember(8911).CanUseAntigen));
                Assert.Equal(AllianceMemberRankId.Leader, SignedInSession.Run(() => AppModel.UserNotes[8911].AllianceRankId));
                // The former leader becomes Deputy in both places that hold his rank: UserRankId
                // and CurrentMember.
                Assert.Equal(AllianceMemberRankId.Deputy, Read(u => u.Alliance.UserRankId));
                Assert.Equal(AllianceMemberRankId.Deputy, Read(u => u.Alliance.CurrentMember.RankId));
            }
            finally
            {
                // All three assignments are needed, because the rank lives on in UserRankId, in
                // CurrentMember and in 8911's member entry.
                Edit(u =>
                {
                    u.Alliance.UserRankId = AllianceMemberRankId.Leader;
                    u.Alliance.CurrentMember.RankId = AllianceMemberRankId.Leader;
                    u.Alliance.GetMember(8911).RankId = AllianceMemberRankId.Recruit;
                });
            }
        }

        [Fact]
        public void TheLeaderLeavingMarksTheAllianceForDeletionUntilHeCancelsIt()
        {
            // The reply is the deletion time the server sets.
            Answer("LeaveAlliance", "{'t':'2030-01-01T00:00:00Z'}");
            Assert.True(SignedInSession.Execute(() => new LeaveAllianceCmd(OwnAlliance.Id)));
            Assert.Equal(OwnAlliance.Id, (long)Sent("LeaveAlliance"));
            Assert.True(Read(u => u.Alliance.DeletionInProgress));
            // While deletion is pending, the user is still in the alliance.
            Assert.Equal(OwnAlliance.Id, Read(u => u.Alliance.UserAllianceId));

            // Cancelling must clear both the flag and the stored DeletionTime.
            Assert.True(SignedInSession.Execute(() => new CancelDeleteAllianceCmd(OwnAlliance.Id)));
            Assert.Equal(OwnAlliance.Id, (long)Sent("CancelDeleteAlliance"));
            Assert.False(Read(u => u.Alliance.DeletionInProgress));
            Assert.Null(Read(u => u.Alliance.DeletionTime));
        }

        [Fact]
        public void ARenameIsPaidBeforeTheAnswerAndRefundedWhenTheServerRefuses()
        {
            var price = SignedInSession.Run(() => StaticData.Current.ChangeAllianceNamePrice.GoldMoney);
            // Adds the price first, so the rename is affordable whatever the balance left by
            // earlier tests.
            Edit(u => u.Resources.Add(Resources.FromGoldMoney(price)));
            var gold = Read(u => u.Resources.Raw.GoldMoney);

            Assert.True(SignedInSession.Execute(() => new ChangeAllianceNameCmd("Grey Wolves")));
            Assert.Equal("Grey Wolves", (string)Sent("Alliance.ChangeAllianceName")["o"]);
            // The charge is made on success. For example, with a price of 100 and gold of 300, the
            // balance becomes 200.
            Assert.Equal(gold - price, Read(u => u.Resources.Raw.GoldMoney));

            // Tops up by the price again so the second rename can be paid. Continuing the example,
            // gold goes 200 → 300, is charged to 200 at once, and is refunded to 300, which equals
            // the original gold.
            Edit(u => u.Resources.Add(Resources.FromGoldMoney(price)));
            SignedInSession.SetNextFault("Alliance.ChangeAllianceName", ErrorCode.Alliance_NameAlreadyTaken, "taken");
            Assert.False(SignedInSession.Execute(() => new ChangeAllianceNameCmd("Grey Wolves")));
            Assert.Equal(gold, Read(u => u.Resources.Raw.GoldMoney));
        }

        [Fact]
        public void NewSettingsAreKeptAndTheDescriptionKeepsRecruitingAsItWas()
        {
            // The description "We hunt", the extended text "At night", level 5, German, and a
            // disabled academy must each reach their own model field.
            Assert.True(SignedInSession.Execute(() => new UpdateAllianceSettingsCmd("We hunt", "At night", 5, false, Language.German, new AllianceAcademyData { AcademyEnabled = false })));

            var sent = Sent("Alliance.UpdateSettings")["o"];
            Assert.Equal("We hunt", (string)sent["d"]);
            // Recruiting stays enabled after the call: 'n' goes out as true and NewMembersEnabled
            // reads true.
            Assert.True((bool)sent["n"]);
            Assert.Equal("We hunt", Read(u => u.Alliance.Appearance.Description));
            Assert.Equal("At night", Read(u => u.Alliance.Appearance.ExtendedDescription));
            Assert.Equal(5, Read(u => u.Alliance.Membership.RequiredMemberLevel));
            Assert.Equal(Language.German, Read(u => u.Alliance.Membership.Language));
            Assert.True(Read(u => u.Alliance.Membership.NewMembersEnabled));
        }

        [Fact]
        public void ACustomLogoIsKeptInTheAllianceAndItsNote()
        {
            // The null arguments leave their fields unchanged. The logo goes out under the key
            // ".f".
            Assert.True(SignedInSession.Execute(() => new UpdateAllianceSettingsCmd(null, null, null, true, null, null, "wolf.png", false)));

            Assert.Equal("wolf.png", (string)Sent("Alliance.UpdateSettings")["o"][".f"]);
            Assert.Equal("wolf.png", Read(u => u.Alliance.Appearance.Logo));
            Assert.True(Read(u => u.Alliance.Appearance.IsCustomLogo));
            // The logo must update in both the alliance and its note in AppModel.AllianceNotes.
            Assert.Equal("wolf.png", SignedInSession.Run(() => AppModel.AllianceNotes[OwnAlliance.Id].Logo));
        }

        [Fact]
        public void SavedPermissionsDecideWhatARankMayDo()
        {
            // The dictionary key (int)Recruit appears below as the JSON property "80", because the
            // payload writes rank ids as string keys.
            var permissions = new Dictionary<int, int> { { (int)AllianceMemberRankId.Recruit, (int)AlliancePermissionType.AllianceBoard } };

            Assert.True(SignedInSession.Execute(() => new SaveAlliancePermissionsCmd(permissions)));

            Assert.Equal((int)AlliancePermissionType.AllianceBoard, (int)Sent("Alliance.SavePermissions")["o"]["p"]["80"]);
            Assert.True(Read(u => u.Alliance.Permissions.HasPermission(AllianceMemberRankId.Recruit, AlliancePermissionType.AllianceBoard)));
            // Only the saved permission is granted, so Recruit still lacks Diplomatic.
            Assert.False(Read(u => u.Alliance.Permissions.HasPermission(AllianceMemberRankId.Recruit, AlliancePermissionType.Diplomatic)));
        }

        [Fact]
        public void MembersPermittedToReturnTowerTroopsAreKept()
        {
            Assert.True(SignedInSession.Execute(() => new SetMembersPermittedToReturnTowerTroopsCmd(new List<long> { 8911 })));

            Assert.Equal(8911, (long)Sent("SetMembersPermittedToReturnTowerTroops")["o"][0]);
            // The model's permitted list must match exactly what was sent.
            Assert.Equal(new long[] { 8911 }, Read(u => u.Alliance.Towers.MembersPermittedToReturnTowerTroops.ToArray()));
        }

        [Fact]
        public void APostOnTheWallIsKeptAsTheServerNumberedItAndReadByItsAuthor()
        {
            // The server numbers the post: it gets id 6 from the reply, not from the command.
            Answer("AddWallMessage", "{'i':6,'g':3,'d':'Send troops'}");

            Assert.True(SignedInSession.Execute(() => new AllianceWallAddCmd(new AllianceWallMessage { GroupId = WallMessageGroupId.Troops, Title = "Send troops" })));

            Assert.Equal("Send troops", (string)Sent("AddWallMessage")["o"]["d"]);
            var post = Read(u => u.Alliance.Wall.GetMessage(6));
            Assert.Equal("Send troops", post.Title);
            // The author's own new post counts as already read.
            Assert.True(Read(u => u.Alliance.Wall.IsRead(post)));
        }

        [Fact]
        public void AnEditedPostReplacesTheOldOneAtTheNextRevision()
        {
            // The edit targets post 4, which the test expects the fixture's wall to hold.
            var post = new AllianceWallMessage { Id = 4, GroupId = WallMessageGroupId.GlobalEvents, Title = "Muster at dawn" };

            Assert.True(SignedInSession.Execute(() => new AllianceWallEditCmd(post)));

            Assert.Equal("Muster at dawn", (string)Sent("EditWallMessage")["o"]["d"]);
            Assert.Equal("Muster at dawn", Read(u => u.Alliance.Wall.GetMessage(4).Title));
            // After this single edit, the post is expected to be at revision 1.
            Assert.Equal(1, Read(u => u.Alliance.Wall.GetMessage(4).Revision));
        }

        [Fact]
        public void ARemovedPostLeavesTheWall()
        {
            Assert.True(SignedInSession.Execute(() => new AllianceWallRemoveCmd(5)));

            Assert.Equal(5, (long)Sent("RemoveWallMessage")["o"]);
            // GetMessage returns null once the post is gone.
            Assert.Null(Read(u => u.Alliance.Wall.GetMessage(5)));
        }

        [Fact]
        public void TroopsAreSharedOnAPostThroughTheUsersSegment()
        {
            // Shares 3 and 5 units of InfantryUnit1 on post 4.
            Assert.True(SignedInSession.Execute(() => new AllianceWallShareTroopsInfoCmd(4, new Troops(TroopsTypeId.InfantryUnit1, 3), new Troops(TroopsTypeId.InfantryUnit1, 5))));

            var sent = Sent("ShareTroopsInfo")["o"];
            Assert.Equal(4, (long)sent["i"]);
            // Each troop count is keyed by the type's id as a string, so "1" holds InfantryUnit1.
            Assert.Equal(3, (long)sent["b"]["t"]["1"]);
            Assert.Equal(5, (long)sent["s"]["t"]["1"]);
        }

        [Fact]
        public void ARelationProposalIsKeptUntilDeleted()
        {
            // The reply's 't' is what the stored proposal's type is built from.
            Answer("Alliance.AddKnownAllianceProposal", "{'t':3}");
            Assert.True(SignedInSession.Execute(() => new AddKnownAllianceProposalCmd(KnownAllianceType.Ally)));
            Assert.Equal((int)KnownAllianceType.Ally, (int)Sent("Alliance.AddKnownAllianceProposal")["o"]["t"]);
            Assert.Equal(KnownAllianceType.Ally, ReadEditable(u => u.Alliance.KnownAlliances.Proposal.Type));

            Assert.True(SignedInSession.Execute(() => new DeleteKnownAllianceProposalCmd()));
            // Deleting the proposal leaves no proposal at all, rather than an empty one.
            Assert.Null(ReadEditable(u => u.Alliance.KnownAlliances.Proposal));
        }

        [Fact]
        public void AnInitiatedRelationIsKnownAsBeingProposed()
        {
            // Alliance 8255 must now show a proposal of type NonAggressionPact in its initiating
            // state.
            Assert.True(SignedInSession.Execute(() => new AllianceRelationshipInitiateCmd(8255, KnownAllianceType.NonAggressionPact)));

            Assert.Equal(8255, (long)Sent("Alliance.InitiateRelationship")["o"]["a"]);
            Assert.Equal(KnownAllianceType.NonAggressionPact, Read(u => u.Alliance.KnownAlliances[8255].InitiatingState.Type));
        }

        [Fact]
        public void ACancelledProposalDropsItsRequestAndMarksItsStateCancelling()
        {
            // Cancelling drops 8251's pending request and marks its initiating state as
            // cancelling, without removing the entry.
            Assert.True(SignedInSession.Execute(() => new AllianceRelationshipCancelCmd(8251)));

            Assert.Equal(8251, (long)Sent("Alliance.CancelRelationship")["o"]);
            Assert.Null(Read(u => u.Alliance.KnownAlliances.GetRequest(8251)));
            Assert.True(Read(u => u.Alliance.KnownAlliances[8251].InitiatingState.Cancelling));
        }

        [Fact]
        public void AnAcceptedRequestBecomesAnActiveRelationOfItsType()
        {
            Assert.True(SignedInSession.Execute(() => new AllianceRelationshipAcceptCmd(8254)));

            Assert.Equal(8254, (long)Sent("Alliance.AcceptRelationship")["o"]);
            Assert.Null(Read(u => u.Alliance.KnownAlliances.GetRequest(8254)));
            // The request's type becomes the type of the active relation.
            Assert.Equal(KnownAllianceType.NonAggressionPact, Read(u => u.Alliance.KnownAlliances[8254].ActiveState.Type));
        }

        [Fact]
        public void AnAcceptedRequestFromAnAllianceBeingProposedBecomesActiveToo()
        {
            // 8256 already has a proposal from this side, yet accepting its request must still
            // make the relation active.
            Assert.True(SignedInSession.Execute(() => new AllianceRelationshipAcceptCmd(8256)));

            Assert.Null(Read(u => u.Alliance.KnownAlliances.GetRequest(8256)));
            Assert.Equal(KnownAllianceType.NonAggressionPact, Read(u => u.Alliance.KnownAlliances[8256].ActiveState.Type));
        }

        [Fact]
        public void AnEndedRelationEndsOnTheServersDateOrAtOnce()
        {
            // The first reply is a date, so the ending is scheduled with this alliance recorded as
            // terminator. The second reply, "null", ends the relation at once and removes the
            // entry.
            Answer("Alliance.TerminateRelationship", "'2030-01-01T00:00:00Z'");
            Assert.True(SignedInSession.Execute(() => new AllianceRelationshipTerminateCmd(8253)));
            Assert.Equal(8253, (long)Sent("Alliance.TerminateRelationship")["o"]);
            Assert.Equal(OwnAlliance.Id, Read(u => u.Alliance.KnownAlliances[8253].TerminatingState.TerminatorAllianceId));
            Assert.Equal(2030, Read(u => u.Alliance.KnownAlliances[8253].TerminatingState.TerminationDate.Year));

            Answer("Alliance.TerminateRelationship", "null");
            Assert.True(SignedInSession.Execute(() => new AllianceRelationshipTerminateCmd(8253)));
            Assert.Null(Read(u => u.Alliance.KnownAlliances[8253]));
        }

        [Fact]
        public void AnEndingStartedByTheOtherAllianceIsMarkedCancelling()
        {
            // The ending of 8252 was started by the other alliance, so cancelling only marks it as
            // cancelling.
            Assert.True(SignedInSession.Execute(() => new AllianceRelationshipCancelTerminateCmd(8252)));

            Assert.Equal(8252, (long)Sent("Alliance.CancelTerminateRelationship")["o"]);
            Assert.True(Read(u => u.Alliance.KnownAlliances[8252].TerminatingState.Cancelling));
        }

        [Fact]
        public void AMessageGoesToTheChosenRanksAndKeepsTheServersDailyCounts()
        {
            // Clears the stored counts, so the numbers read below can only come from this reply.
            Edit(u => u.Alliance.Message = null);
            // The reply gives 'l' 2 and 'd' 1, which become the leader's and the deputies' daily
            // counts.
            Answer("Alliance.SendMessage", "{'l':2,'d':1}");

            // The chosen ranks 10 and 20 go out under 'o'.'r'.
            Assert.True(SignedInSession.Execute(() => new SendAllianceMessageCmd("gather", new List<int> { 10, 20 })));

            var sent = Sent("Alliance.SendMessage");
            Assert.Equal(OwnAlliance.Id, (long)sent["i"]);
            Assert.Equal("gather", (string)sent["o"]["t"]);
            Assert.Equal(new[] { 10, 20 }, sent["o"]["r"].Select(r => (int)r));
            Assert.Equal(new[] { 2, 1 }, Read(u => new[] { u.Alliance.Message.LeaderDailyMessagesSent, u.Alliance.Message.DeputiesDailyMessagesSent }));
        }

        [Fact]
        public void ARefreshSendsTheAlliancesKnownRevision()
        {
            Assert.True(SignedInSession.Execute(() => new AllianceRefreshCmd()));

            var sent = Sent("Alliance.Refresh");
            Assert.Equal(OwnAlliance.Id, (long)sent["i"]);
            // The payload's 'r' must equal the revision the model holds.
            Assert.Equal(Read(u => u.Alliance.Revision), (long)sent["r"]);
        }

        [Fact]
        public void MobilizersGivenLeaveTheUserAtOnceAndComeBackWhenTheServerRefuses()
        {
            // Starts with 5 mobilizers.
            Edit(u => u.Alliance.UserMobilizersCount = 5);

            // Giving 2 takes them away at once, so 5 becomes 3.
            Assert.True(SignedInSession.Execute(() => new AllianceAddMobilizerCmd(OwnAlliance.Id, 2)));
            Assert.Equal(2, (int)Sent("Alliance.AddMobilizer")["o"]["c"]);
            Assert.Equal(3, Read(u => u.RawGameData.AllianceData.MobilizersCount));

            SignedInSession.SetNextFault("Alliance.AddMobilizer", ErrorCode.Alliance_NoMobilizers, "none");
            // The refused second gift first takes 2, leaving 1, then gives them back, so the count
            // is 3 again.
            Assert.False(SignedInSession.Execute(() => new AllianceAddMobilizerCmd(OwnAlliance.Id, 2)));
            Assert.Equal(3, Read(u => u.RawGameData.AllianceData.MobilizersCount));
        }

        [Fact]
        public void AnExtensionIsPaidBeforeTheAnswerAndRefundedWhenTheServerRefuses()
        {
            // Adds 50 gold so the 20-gold extension is affordable.
            Edit(u => u.Resources.Add(Resources.FromGoldMoney(50)));
            var gold = Read(u => u.Resources.Raw.GoldMoney);
            var extension = new AllianceExtension { Id = 2, MembersLimit = 60, Price = Resources.FromGoldMoney(20) };

            Assert.True(SignedInSession.Execute(() => new AllianceExtendCmd(OwnAlliance.Id, extension)));
            Assert.Equal(2, (int)Sent("Alliance.Extend")["o"]["i"]);
            // The success charges 20 at once.
            Assert.Equal(gold - 20, Read(u => u.Resources.Raw.GoldMoney));

            SignedInSession.SetNextFault("Alliance.Extend", ErrorCode.Alliance_ExtensionAlreadyBought, "bought");
            Assert.False(SignedInSession.Execute(() => new AllianceExtendCmd(OwnAlliance.Id, extension)));
            // The refused second purchase is charged and then refunded, so the balance is still 20
            // below the starting gold.
            Assert.Equal(gold - 20, Read(u => u.Resources.Raw.GoldMoney));
        }

        [Fact]
        public void TheNewNameGoesToTheServerThroughTheUsersSegment()
        {
            // Sends the new name as 'n' and the short name as 's', together with the alliance id
            // as 'i'.
            Assert.True(SignedInSession.Execute(() => new AllianceRenameCmd(OwnAlliance.Id, "Dire Wolves", "DWF")));

            var sent = Sent("Alliance.Rename")["o"];
            Assert.Equal(OwnAlliance.Id, (long)sent["i"]);
            Assert.Equal("Dire Wolves", (string)sent["n"]);
            Assert.Equal("DWF", (string)sent["s"]);
        }

        [Fact]
        public void AnAchievementBonusIsClaimedOnlyForTheAllianceThatCompletedIt()
        {
            // Raiders is completed by this alliance, while Overlords is completed by 8299, another
            // alliance.
            Edit(u => u.Stats.AllianceAchievements = new List<AllianceAchievementForUser>
            {
                new AllianceAchievementForUser { TypeId = AllianceAchievementTypeId.Raiders, CompletedAllianceId = OwnAlliance.Id, Level = 1 },
                new AllianceAchievementForUser { TypeId = AllianceAchievementTypeId.Overlords, CompletedAllianceId = 8299, Level = 1 },
            });
            var calls = SignedInSession.Servers.Game.Calls.Count(c => c.Method == "AllianceAchievement.ApplyBonus");

            // Overlords belongs to another alliance, so the command fails locally and the call
            // count must not change.
            Assert.False(SignedInSession.Execute(() => new AllianceAchievementApplyBonusCmd(AllianceAchievementTypeId.Overlords)));
            Assert.Equal(calls, SignedInSession.Servers.Game.Calls.Count(c => c.Method == "AllianceAchievement.ApplyBonus"));

            Assert.True(SignedInSession.Execute(() => new AllianceAchievementApplyBonusCmd(AllianceAchievementTypeId.Raiders)));
            Assert.Equal((int)AllianceAchievementTypeId.Raiders, (int)Sent("AllianceAchievement.ApplyBonus")["o"]);
        }

        [Fact]
        public void BonusesOfAnAchievementAreClaimedWithItsType()
        {
            // This command takes the achievement enum, not the alliance one, but it is sent under
            // the same server method as the single-bonus claim.
            Assert.True(SignedInSession.Execute(() => new AllianceAchievementApplyBonusesCmd(AchievementTypeId.RatingTop10)));

            Assert.Equal((int)AchievementTypeId.RatingTop10, (int)Sent("AllianceAchievement.ApplyBonus")["o"]);
        }

        [Fact]
        public void EventsEndOnlyOnceTheNotesOfTheAlliancesTheyNameAreKnown()
        {
            // The events reply names alliances 8261 and 8262, which have no notes yet.
            Answer("GetAllianceEvents", "{'e':[{'f':8261,'s':8262}],'m':false}");
            Answer("GetAllianceNotes", "[{'i':8261,'g':0,'a':'Hawks'},{'i':8262,'g':0,'a':'Crows'}]");

            Assert.True(SignedInSession.Execute(() => new GetAllianceEventsCmd(AllianceEventsOrder.Desc, 10)));

            var sent = Sent("GetAllianceEvents");
            Assert.Equal((int)AllianceEventsOrder.Desc, (int)sent["o"]);
            Assert.Equal(10, (int)sent["c"]);
            // Notes are fetched for both named alliances, and the test checks the note of 8262
            // arrived.
            Assert.Equal(new long[] { 8261, 8262 }, Sent("GetAllianceNotes").Select(t => (long)t).OrderBy(i => i));
            Assert.Equal("Crows", SignedInSession.Run(() => AppModel.AllianceNotes[8262].Name));
        }

        [Fact]
        public void ProposalsEndOnlyOnceTheNotesOfTheAlliancesTheyNameAreKnown()
        {
            // The proposals reply names 8263. Its note is fetched through the user-note service,
            // under 'a'.
            Answer("Alliance.GetProposalSearchItems", "{'i':[{'i':8263,'p':{'t':3}}]}");
            Answer("UserNoteManager.GetNotes", "{'u':[],'a':[{'i':8263,'g':0,'a':'Lynx'}],'l':[]}");

            Assert.True(SignedInSession.Execute(() => new GetAllianceProposalsCmd(20)));

            Assert.Equal(20, (int)Sent("Alliance.GetProposalSearchItems")["c"]);
            Assert.Equal(8263, (long)Sent("UserNoteManager.GetNotes")["a"][0]);
            Assert.Equal("Lynx", SignedInSession.Run(() => AppModel.AllianceNotes[8263].Name));
        }
    }
}
