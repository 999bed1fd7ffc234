/*
 * Checks the invitations and preferences forms of an alliance the user leads, which OwnAlliance
 * sets up for the length of a using block. The constructor and Dispose reset the alliance
 * wrapper's private refresh time by reflection, so one test's fetch does not hold back the next.
 * The invitations test dates each request from its user id and checks the order and the decline of
 * all of them; the preferences test checks that the form shows the model's values and that a save
 * sends only the changed description.
 */
using System;
using System.Linq;
using System.Reflection;
using Assembly_CSharp.Tests.Commands.Alliances;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base.Gameplay.Alliances;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Clans;
using Assets.ViewModel.Base.Forms.Clans.Invitations;
using Assets.ViewModel.Base.Forms.Clans.MyClan;
using Xunit;
using static Assembly_CSharp.Tests.Commands.Alliances.AllianceCalls;

namespace Assembly_CSharp.Tests.Forms
{
    /// <summary>
    /// The invitations and preferences of the alliance the user leads, opened as its members list
    /// and its overview open them.
    /// </summary>
    public class ClanSettingsFormsTests : FormJobs
    {
        public ClanSettingsFormsTests()
        {
            // An alliance is fetched at most once in 30 s: the wrapper forgets the last fetch of
            // another test's alliance, as a new run of the program, and drops the alliance that
            // the user left, so that the user's own is fetched anew rather than refreshed.
            EditUser(u =>
            {
                ForgetLastFetch(u.Alliance);
                // A user without an alliance has it refreshed at once.
                if (u.Alliance.UserAllianceId == null)
                {
                    u.Alliance.RefreshAlliance();
                }
            });
        }

        /// <summary>
        /// The fetch of this test's alliance does not hold back the next test's.
        /// </summary>
        public override void Dispose()
        {
            // The base closes forms and checks the log first, then the fetch time is reset.
            base.Dispose();
            EditUser(u => ForgetLastFetch(u.Alliance));
        }

        private static void ForgetLastFetch(AllianceWrapper alliance)
        {
            // GetField returns null if the field is renamed, and SetValue then throws, failing
            // every test.
            typeof(AllianceWrapper).GetField("_allianceRefreshTimeMs", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(alliance, int.MaxValue);
        }

        [Fact]
        public void TheInvitationsListTheRequestsNewestFirstAndDeclineThemAll()
        {
            using (new OwnAlliance())
            {
                // One time for all requests, so their order depends only on the offsets.
                var now = DateTime.UtcNow;
                EditUser(u =>
                {
                    foreach (var request in u.Alliance.Membership.Requests)
                    {
                        // Each request is dated by its user id: 8923 gets now minus 7 hours, 8921
                        // minus 9, so 8923 is the newest.
                        request.Date = now.AddHours(request.UserId - 8930);
                    }
                });

                var invitations = OpenForm<ClanInvitationsContext>(FormType.ClanInvitationsForm, new ClanInvitationsContext.State());

                Assert.Equal(new long[] { 8923, 8922, 8921 }, invitations.Requests.Select(r => r.User.UserId));
                Assert.True(invitations.Requests.All(r => r.IsRequest.Value));
                Assert.Equal(2, invitations.InvitationsCount.Value);
                Assert.False(invitations.IsEmpty.Value);

                // The decline runs on the main thread; the test then waits until the form shows no
                // requests.
                SignedInSession.Run(() => invitations.OnDeclineAllClick());
                SignedInSession.StepUntil(() => invitations.RequestsCount.Value == 0, "the requests to be declined");
                Assert.Equal(OwnAlliance.Id, (long)Sent("Alliance.DeclineAllRequests")["i"]);
            }
        }

        [Fact]
        public void ThePreferencesShowTheClanAndSendOnlyWhatWasChanged()
        {
            using (new OwnAlliance())
            {
                EditUser(u =>
                {
                    // The required level and academy are set but not changed in the form, so they
                    // must not be sent.
                    u.Alliance.Membership.RequiredMemberLevel = 12;
                    u.Alliance.Appearance.Description = "We hunt";
                    u.Alliance.SetAcademyData(new AllianceAcademyData { AcademyEnabled = true });
                });

                var preferences = OpenForm<ClanPreferencesContext>(FormType.ClanPreferencesForm);

                Assert.Equal("Wolves", preferences.ClanName.Text.Value);
                Assert.Equal("We hunt", preferences.InnerMessage.Text.Value);
                // The level is shown as text, "12".
                Assert.Equal("12", preferences.RequiredLevelValue.Value);
                Assert.Equal((int)ClanRankHelper.ClanMemberRank.Leader, preferences.MyRank.Value);

                SignedInSession.Run(() =>
                {
                    // Only the description is changed before the save.
                    preferences.InnerMessage.Text.Set("We hunt at night");
                    preferences.Save();
                });
                // Waits for the model to take the new description, which happens once the call has
                // gone through.
                SignedInSession.StepUntil(() => ReadHere(u => u.Alliance.Appearance.Description) == "We hunt at night", "the settings to be saved");
                var sent = Sent("Alliance.UpdateSettings")["o"];
                Assert.Equal("We hunt at night", (string)sent["d"]);
                // Unchanged fields stay null in the sent value, though the level was set to 12.
                Assert.Null((string)sent["e"]);
                Assert.Null((int?)sent["r"]);
            }
        }
    }
}
