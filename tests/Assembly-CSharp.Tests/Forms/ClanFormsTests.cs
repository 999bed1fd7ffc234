/*
 * Tests the forms about another clan, Clan, whose data comes from an alliance note put into
 * AppModel.AllianceNotes and from the answer SetNextAnswer sets for the next VisitAlliance call.
 * KnownClan sets the user's map place, the note and that answer; the first test calls it again
 * before opening the members form, so that visit gets an answer of its own. The other tests set
 * their own server answers, open a form on Clan or on the user's clan tab, and wait with StepUntil
 * for the loaded values.
 */
using System;
using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Alliances.Notes;
using Assets.Model.Base.Gameplay.Map;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Clans;
using Json;
using Xunit;
using static Assembly_CSharp.Tests.Forms.FormSteps;

namespace Assembly_CSharp.Tests.Forms
{
    /// <summary>
    /// Another clan's description, members and emitters, from its note and the server's visit.
    /// </summary>
    public class ClanFormsTests : FormJobs
    {
        /// <summary>
        /// Used both as the note's id and as the visited clan's id in the answers.
        /// </summary>
        private const long Clan = 77;

        /// <summary>
        /// The clan's note, as the rating or the map brought it, and the server's answer to the
        /// next visit of the clan, with the user as its leader.
        /// </summary>
        private void KnownClan(string towers)
        {
            // The user's place on the map, which the distances are counted from.
            EditUser(u =>
            {
                // The position is set on the raw data and on the user's own note alike.
                u.RawGameData.MapPos = new MapPos { X = 10, Y = 10 };
                AppModel.UserNotes[u.Id].MapPos = u.RawGameData.MapPos;
            });
            SignedInSession.Run(() => AppModel.AllianceNotes.Update(("{\"i\":" + Clan + ",\"a\":\"Wolves\",\"f\":\"bg:1,img:2,col:3\",\"m\":3,\"l\":50,\"e\":2,\"c\":[0]}").FromJsonStr<AllianceNote>(false)));
            // The answer lists the user as the only member, with the Leader rank and a last time
            // of now in round-trip format; towers is spliced in as a JSON array.
            SignedInSession.SetNextAnswer("VisitAlliance", "{\"i\":" + Clan + ",\"n\":\"Wolves\",\"p\":4,\"v\":1,\"d\":{\"a\":{\"e\":\"We hunt\"},\"m\":{\"m\":[{\"u\":" + AppModel.UserId + ",\"r\":" + (int)AllianceMemberRankId.Leader + ",\"l\":\"" + DateTime.UtcNow.ToString("o") + "\"}]},\"t\":{\"t\":" + towers + "}}}");
        }

        [Fact]
        public void TheDescriptionShowsTheVisitedClanAndOpensItsMembers()
        {
            KnownClan("[]");

            var clan = OpenForm<ClanDescriptionFormContext>(FormType.ClanDescriptionForm, new ClanDescriptionFormContext.State { AllianceId = Clan });
            // A place in the rating other than zero shows that the visit's answer has been
            // applied.
            SignedInSession.StepUntil(() => clan.PlaceInRating.Value != 0, "the clan's visit");

            Assert.Equal("Wolves", clan.ClanName.Value);
            Assert.Equal(5, clan.PlaceInRating.Value);
            Assert.Equal("We hunt", clan.Description.Value);
            // The visit's members, none of them a trainee, count; not the note's three.
            Assert.Equal("1 / 50", clan.Members.Value);
            Assert.False(clan.IsMyAlliance.Value);

            // The members form visits the clan again, so its answer is set once more.
            KnownClan("[]");
            // The members form is opened by the description's own members click, not by type.
            var members = OpenFormBy<ClanMembersFormContext>(FormType.ClanMembersForm, () => clan.OnMembersClick());
            SignedInSession.StepUntil(() => members.DisplayedMembers.Count > 0, "the clan's members");

            // The first tab lists the leader: the user.
            Assert.Equal(1, members.AllMembers.Count);
            // The leader's row is the user's.
            Assert.True(members.DisplayedMembers[0].IsMe.Value);
        }

        [Fact]
        public void TheMembersFormListsTheClanWithAMemberWhoseNoteIsNotLoaded()
        {
            // The answer holds the user as Leader and member 903 as a Recruit, who has no loaded
            // note and no last time.
            SignedInSession.SetNextAnswer("VisitAlliance", "{\"i\":" + Clan + ",\"n\":\"Wolves\",\"d\":{\"m\":{\"m\":[{\"u\":" + AppModel.UserId + ",\"r\":" + (int)AllianceMemberRankId.Leader + ",\"l\":\"" + DateTime.UtcNow.ToString("o") + "\"},{\"u\":903,\"r\":" + (int)AllianceMemberRankId.Recruit + "}]}}}");

            var members = OpenForm<ClanMembersFormContext>(FormType.ClanMembersForm, new ClanMembersFormContext.State { AllianceId = Clan });
            // The test waits until both members have arrived before refreshing.
            SignedInSession.StepUntil(() => members.AllMembers.Count == 2, "the clan's members");
            // After the refresh queue runs, only the user's row is displayed, while AllMembers
            // still holds both.
            SignedInSession.Run(() => AppViewModel.RefreshQueue.Refresh());

            Assert.True(members.DisplayedMembers.Single().IsMe.Value);
        }

        [Fact]
        public void TheEmittersFormListsTheClansTowers()
        {
            // The visited clan owns the towers 901 and 902.
            KnownClan("[901,902]");
            // The location notes answer gives each tower id a place on the map.
            SignedInSession.SetNextAnswer("GetLocationNotes", "[{\"i\":901,\"m\":{\"x\":3,\"y\":4}},{\"i\":902,\"m\":{\"x\":5,\"y\":6}}]");

            var emitters = OpenForm<ClanEmittersFormContext>(FormType.ClanEmittersForm, new ClanEmittersFormContext.State { AllianceId = Clan });
            SignedInSession.StepUntil(() => !emitters.IsLoading.Value && emitters.Emitters.Count > 0, "the clan's towers");

            // Both towers are listed as emitters, and no wonders appear.
            Assert.Equal(2, emitters.Emitters.Count);
            Assert.Empty(emitters.Wonders);
        }

        [Fact]
        public void TheClanFormOfAUserWithoutAClanRecommendsTheFoundClans()
        {
            // The search answer offers a single clan, 78, named Bears.
            SignedInSession.SetNextAnswer("Alliance.FindAppropriateAlliances", "{\"a\":[{\"i\":78,\"r\":2,\".f\":" + (int)AllianceSearchItemFilter.Alliances + "}],\"n\":[{\"i\":78,\"a\":\"Bears\",\"f\":\"bg:1,img:2,col:3\",\"m\":10,\"l\":50,\"c\":[]}]}");

            // As the join button of a global mission opens it.
            var clan = OpenForm<ClanContext>(FormType.ClanForm, new ClanContext.State { TabToOpen = ClanContext.Tab.MyClan, NeedToGoBack = true });
            SignedInSession.StepUntil(() => !clan.Recommendations.IsLoading.Value && clan.Recommendations.Clans.Count > 0, "the recommended clans");

            Assert.False(clan.HasClan.Value);
            Assert.True(clan.CanGoBack.Value);
            // MyClan was asked for, but a user without a clan lands on the recommendations tab.
            Assert.Equal((int)ClanContext.Tab.Recommendations, clan.TabIndex.Value);
            Assert.Equal("Bears", clan.Recommendations.Clans[0].ClanName.Value);
            // The place shown for Bears is 3.
            Assert.Equal(3, clan.Recommendations.Clans[0].ClanRatingPlace.Value);
        }
    }
}
