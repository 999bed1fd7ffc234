/*
 * Tests for the user commands that fetch notes, visit users, make payments, and report the app
 * rating and tutorial steps. Each test scripts the server's answer where one is needed, runs the
 * command in the signed-in session, and checks both the request and what the command stored in
 * AppModel. The visit test builds a second account from a copy of the signed-in user and clears
 * the resident user in a finally block, so later tests see the player's own sector again.
 */
using System;
using System.Collections.Generic;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Gameplay.Users.Commands;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Gameplay.Users.Notes;
using Json;
using Xunit;

namespace Assembly_CSharp.Tests.Commands.World
{
    [Collection("Shared model state")]
    public class UsersCmdTests : IClassFixture<FreshStart>
    {
        [Fact]
        public void GetNotesStoresTheUserAllianceAndLocationNotesItAskedFor()
        {
            // The reply holds one user note, one alliance note and one location note. The
            // command's three flags are passed as true, false, true, and the request's "w" must be
            // false.
            SignedInSession.SetNextAnswer("UserNoteManager.GetNotes", "{\"u\":[{\"i\":5101,\"n\":\"Ann\"}],\"a\":[{\"i\":7101,\"a\":\"Wolves\"}],\"l\":[{\"i\":9101,\"a\":\"Spire\"}]}");

            Assert.True(SignedInSession.Execute(() => new GetNotesCmd(new List<long> { 5101 }, new List<long> { 7101 }, new List<long> { 9101 }, true, false, true)));

            var sent = World.Sent("UserNoteManager.GetNotes");
            Assert.Equal(5101, (long)sent["u"][0]);
            Assert.Equal(7101, (long)sent["a"][0]);
            Assert.Equal(9101, (long)sent["l"][0]);
            Assert.False((bool)sent["w"]);
            // All three notes are read back in one string, which shows each kind was stored under
            // its own id.
            Assert.Equal("Ann Wolves Spire", SignedInSession.Run(() => AppModel.UserNotes[5101].UserName + " " + AppModel.AllianceNotes[7101].Name + " " + AppModel.LocationNotes[9101].Name));
        }

        [Fact]
        public void UserGetNotesStoresTheNotesOfTheUsers()
        {
            SignedInSession.SetNextAnswer("GetUserNotes", "{\"z\":[{\"i\":5102,\"n\":\"Bob\",\"l\":7}]}");

            Assert.True(SignedInSession.Execute(() => new UserGetNotesCmd(new List<long> { 5102 })));

            Assert.Equal(5102, (long)World.Sent("GetUserNotes")["u"][0]);
            // The reply's users come under "z", and the level 7 from it must appear in the stored
            // note.
            Assert.Equal(7, SignedInSession.Run(() => AppModel.UserNotes[5102].Level));
        }

        [Fact]
        public void UserProfileVisitStoresTheVisitedUserAndAllianceNotes()
        {
            // The reply also holds "x", which nothing here checks. The request is only the visited
            // user's id.
            SignedInSession.SetNextAnswer("VisitUserProfile", "{\"t\":{\"i\":5103,\"n\":\"Cid\"},\"e\":{\"i\":7103,\"a\":\"Owls\"},\"x\":40}");

            Assert.True(SignedInSession.Execute(() => new UserProfileVisitCmd(5103, 0)));

            Assert.Equal(5103, (long)World.Sent("VisitUserProfile"));
            Assert.Equal("Cid Owls", SignedInSession.Run(() => AppModel.UserNotes[5103].UserName + " " + AppModel.AllianceNotes[7103].Name));
        }

        [Fact]
        public void UserVisitMakesTheVisitedUserResidentUntilThePlayerGoesBack()
        {
            // The second account belongs to a fixed device name. Its user is a JSON round trip of
            // the signed-in user, written while the own account is locked, then given the second
            // account's id and its own sector name.
            var other = SignedInSession.Servers.Accounts.ForDevice("visited-by-UsersCmdTests");
            var own = SignedInSession.Account;
            lock (own)
            {
                other.User = own.User.ToJsonStr(false).FromJsonStr<User>(false);
            }
            other.User.Id = other.Id;
            other.User.GameData.Sector.Name = "Visited";
            // A note for the visited user, with segment 0, is stored before the visit.
            SignedInSession.Run(() => AppModel.UserNotes.Update(new UserNote { Id = other.Id, SegmentId = 0 }));

            try
            {
                Assert.True(SignedInSession.Execute(() => new UserVisitCmd(other.Id)));

                Assert.Equal(other.Id, (long)World.Sent("VisitUser"));
                // After the visit, the resident user context holds the visited sector, and the
                // model no longer counts that sector as the player's own.
                Assert.Equal("Visited", SignedInSession.Run(() => AppModel.ResidentUserContext.Sector.Name));
                Assert.False(SignedInSession.Run(() => AppModel.IsMineSector));
            }
            finally
            {
                // Setting the resident context back to null ends the visit for the tests that
                // follow.
                SignedInSession.Run(() => AppModel.ResidentUserContext = null);
            }
        }

        [Fact]
        public void MakeFakePaymentCreditsTheGoldTheServerGives()
        {
            var gold = World.Read(u => u.Resources.Raw.GoldMoney);
            // The answer is a bare number, and those 25 are credited as gold.
            SignedInSession.SetNextAnswer("MakeFakePayment", "25");

            Assert.True(SignedInSession.Execute(() => new MakeFakePaymentCmd("gold.pack.1")));

            Assert.Equal("gold.pack.1", (string)World.Sent("MakeFakePayment"));
            Assert.Equal(gold + 25, World.Read(u => u.Resources.Raw.GoldMoney));
        }

        [Fact]
        public void SetAppRateSendsTheRate()
        {
            // SetAppRateCmd is run by its full type name through ExecuteHidden, and the enum is
            // sent as its number under "r".
            Assert.True(World.ExecuteHidden("Assets.Model.Base.Gameplay.Users.Commands.SetAppRateCmd", AppRateResult.DislikeOk));

            Assert.Equal((int)AppRateResult.DislikeOk, (int)World.Sent("SetAppRate")["r"]);
        }

        [Fact]
        public void TrackTutorialStepsSendsTheSteps()
        {
            var steps = new List<UserTutorialState> { new UserTutorialState { StateId = 3, Step = "build" } };

            Assert.True(SignedInSession.Execute(() => new TrackTutorialStepsCmd(steps)));

            // Each step is sent as an object in the list under "s", with the step text under ".s".
            Assert.Equal("build", (string)World.Sent("TrackTutorialSteps")["s"][0][".s"]);
        }
    }
}
