/*
 * Opens the global mission rating form as the mail of a finished mission would and checks the
 * league name, the loaded top and the requests the form sends. Two answers are queued before the
 * form opens. The league names in static data are swapped for a known list and put back in
 * finally. StepUntil waits until both items are in and loading has ended.
 */
using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.GlobalMission;
using Xunit;

namespace Assembly_CSharp.Tests.Forms
{
    public class RatingFormsTests : FormJobs
    {
        [Fact]
        public void TheGlobalMissionRatingFormShowsAFinishedMissionsLeagueTopAndTheUsersPlace()
        {
            // A top of two users with their names, queued so the form's first rating request
            // receives it.
            SignedInSession.SetNextAnswer("Rating.GetGlobalMissionRating", "{\"t\":{\"77\":{\"t\":[{\"u\":7001,\"p\":1500},{\"u\":7002,\"p\":900}],\"p\":0}},\"u\":[{\"i\":7001,\"n\":\"Raider\"},{\"i\":7002,\"n\":\"Scout\"}]}");
            // An empty prize answer, so the prize request does not wait on the server.
            SignedInSession.SetNextAnswer("Rating.GetPrizes", "{\"p\":[]}");
            string[] savedLeagues = null;
            SignedInSession.Run(() =>
            {
                savedLeagues = StaticData.Current.GlobalMissionRatingLeagues;
                StaticData.Current.GlobalMissionRatingLeagues = new[] { "Bronze", "Silver", "Gold" };
            });
            try
            {
                // As a mail of a finished mission opens it: the mission, its league and the
                // league's place in the static list.
                var rating = OpenForm<GlobalMissionRatingDetailesContext>(FormType.GlobalMissionRatingDetailesForm, new GlobalMissionRatingDetailesContext.State
                {
                    QuestPrototypeId = 3100,
                    GlobalMissionLeagueId = 12,
                    GlobalMissionLeagueUiId = 2
                });

                // UI id 2 picks Silver, element 1 of the swapped array.
                Assert.Equal("Silver", rating.UserLeagueName.Value);
                Assert.True(rating.IsComplited.Value);
                SignedInSession.StepUntil(() => rating.RatingItems.Count == 2 && !rating.IsLoading.Value, "the league's top");
                // League id 12 goes with the top request, and prototype 3100 with the request for
                // the user's own place.
                Assert.Contains("\"l\":12", SignedInSession.LastCall("Rating.GetGlobalMissionRating").Body);
                Assert.Contains("\"i\":3100", SignedInSession.LastCall("Rating.GetUserGlobalMissionRating").Body);
            }
            finally
            {
                // Restores the league list whether or not the assertions passed.
                SignedInSession.Run(() => StaticData.Current.GlobalMissionRatingLeagues = savedLeagues);
            }
        }
    }
}
