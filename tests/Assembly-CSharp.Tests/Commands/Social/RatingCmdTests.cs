/*
 * Tests the rating commands by queuing an answer, running the command, and then reading both the
 * request body and the rating cache, user notes and alliance notes in AppModel. Entities lists the
 * entity ids of the cached top for a period and type, or an empty array when none is cached, so a
 * missing top and an empty one look the same. Most tests clear the rating cache first because
 * model state is shared. The cache tests run a command twice and count the calls to show the
 * second is answered from the cache. Enums are sent as numbers, and the assertions spell out the
 * expected numbers.
 */
using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Login;
using Assets.Model.Base.Gameplay.Misc;
using Assets.Model.Base.Gameplay.Ratings;
using Assets.Model.Base.Gameplay.Ratings.GlobalMission;
using Xunit;

namespace Assembly_CSharp.Tests.Commands.Social
{
	/// <summary>
	/// The rating commands read tops, notes and prizes into the rating cache, and some answer from
	/// it without asking the server.
	/// </summary>
	[Collection("Shared model state")]
	public class RatingCmdTests : IClassFixture<FreshStart>
	{
		private static long[] Entities(RatingPeriod period, RatingType type)
		{
			// The indexer returns null for a period and type that are not cached.
			return SignedInSession.Run(() => AppModel.Ratings[period, type] == null ? new long[0] : AppModel.Ratings[period, type].Items.Select(i => i.EntityId).ToArray());
		}

		[Fact]
		public void TopPageIsCachedForItsTypeAndPeriodWithTheExtraItemsAsGuildHelpAndTheNotes()
		{
			SignedInSession.Run(() => AppModel.Ratings.Clear());
			// "t" holds the requested top, "d" the extra items, "u" the user notes and "a" the
			// alliance notes.
			SignedInSession.SetNextAnswer("Rating.GetTop", "{\"t\":[{\"u\":901,\"p\":50}],\"d\":[{\"u\":902,\"p\":3}],\"u\":[{\"i\":901,\"n\":\"First\"}],\"a\":[{\"i\":903}]}");

			Assert.True(SignedInSession.Execute(() => new GetRatingTopCmd(RatingType.AllianceTerritory, RatingPeriod.AllTime, 5, 0, 10, 20, 1)));

			var sent = Sent.Body("Rating.GetTop");
			// The expected body is t 11, r 0, u 5, m 10, c 20 and .mp 1, each read as an int.
			Assert.Equal(new[] { 11, 0, 5, 10, 20, 1 }, new[] { "t", "r", "u", "m", "c", ".mp" }.Select(k => (int)sent[k]));
			Assert.Equal(new long[] { 901 }, Entities(RatingPeriod.AllTime, RatingType.AllianceTerritory));
			// The "d" items are stored as a separate GuildHelpPoints top for the same period.
			Assert.Equal(new long[] { 902 }, Entities(RatingPeriod.AllTime, RatingType.GuildHelpPoints));
			// Notes from "u" are keyed by user id, and notes from "a" by alliance id.
			Assert.Equal("First", SignedInSession.Run(() => AppModel.UserNotes[901].UserName));
			Assert.True(SignedInSession.Run(() => AppModel.AllianceNotes.Contains(903)));
		}

		[Fact]
		public void PeriodRatingsOfUsersAndAlliancesAreCachedForThePeriodAsked()
		{
			SignedInSession.Run(() => AppModel.Ratings.Clear());
			// Tops are keyed by rating type number; as asserted below, "1" lands under
			// UserAttacker for users and "10" under AllianceLevel for alliances.
			SignedInSession.SetNextAnswer("Rating.Get", "{\"t\":{\"1\":{\"t\":[{\"u\":911,\"p\":7}]}}}");
			SignedInSession.SetNextAnswer("Rating.GetAlliances", "{\"t\":{\"10\":{\"t\":[{\"u\":912,\"p\":8}]}}}");

			Assert.True(SignedInSession.Execute(() => new GetRatingCmd(RatingPeriod.LastWeek, 30)));
			Assert.True(SignedInSession.Execute(() => new GetRatingAlliancesCmd(RatingPeriod.ThisWeek, 40)));

			// LastWeek goes out as period 2 and ThisWeek as period 1.
			Assert.Equal(new[] { 2, 30 }, new[] { "p", "c" }.Select(k => (int)Sent.Body("Rating.Get")[k]));
			Assert.Equal(new[] { 1, 40 }, new[] { "p", "c" }.Select(k => (int)Sent.Body("Rating.GetAlliances")[k]));
			Assert.Equal(new long[] { 911 }, Entities(RatingPeriod.LastWeek, RatingType.UserAttacker));
			Assert.Equal(new long[] { 912 }, Entities(RatingPeriod.ThisWeek, RatingType.AllianceLevel));
		}

		[Fact]
		public void FindingAnAllianceCachesTheAllTimeTopsTheWeeksAndBothKindsOfNotes()
		{
			SignedInSession.Run(() => AppModel.Ratings.Clear());
			// Besides the tops and notes, the "c" timestamp is read into ThisWeekRatingTime.
			SignedInSession.SetNextAnswer("Rating.FindAlliance", "{\"c\":\"2030-01-08T00:00:00Z\",\"l\":\"2030-01-01T00:00:00Z\",\"t\":{\"11\":{\"t\":[{\"u\":921,\"p\":9}]}},\"u\":[{\"i\":922,\"n\":\"Owner\"}],\"a\":[{\"i\":921}]}");

			Assert.True(SignedInSession.Execute(() => new FindAllianceRatingCmd(921, 1)));

			// The alliance id and the count are sent as "a" and "c".
			Assert.Equal(new[] { 921, 1 }, new[] { "a", "c" }.Select(k => (int)Sent.Body("Rating.FindAlliance")[k]));
			Assert.Equal(new long[] { 921 }, Entities(RatingPeriod.AllTime, RatingType.AllianceTerritory));
			Assert.Equal(2030, SignedInSession.Run(() => AppModel.Ratings.ThisWeekRatingTime.Value.Year));
			Assert.Equal("Owner", SignedInSession.Run(() => AppModel.UserNotes[922].UserName));
			Assert.True(SignedInSession.Run(() => AppModel.AllianceNotes.Contains(921)));
		}

		[Fact]
		public void SearchingAlliancesByNameCachesTheTopsTheAlliancesAndTheirOwners()
		{
			SignedInSession.Run(() => AppModel.Ratings.Clear());
			// Owners arrive under "o" and are stored as user notes.
			SignedInSession.SetNextAnswer("Rating.FindAlliances", "{\"t\":{\"11\":{\"t\":[{\"u\":931,\"p\":4}]}},\"a\":[{\"i\":931}],\"o\":[{\"i\":932,\"n\":\"Boss\"}]}");

			Assert.True(SignedInSession.Execute(() => new FindAlliancesRatingCmd("Wolves", 25)));

			var sent = Sent.Body("Rating.FindAlliances");
			Assert.Equal("Wolves", (string)sent["n"]);
			Assert.Equal(25, (int)sent["c"]);
			// "s" is sent as true even though the command takes no argument for it.
			Assert.True((bool)sent["s"]);
			Assert.Equal(new long[] { 931 }, Entities(RatingPeriod.AllTime, RatingType.AllianceTerritory));
			Assert.True(SignedInSession.Run(() => AppModel.AllianceNotes.Contains(931)));
			Assert.Equal("Boss", SignedInSession.Run(() => AppModel.UserNotes[932].UserName));
		}

		[Fact]
		public void FindingAUserCachesTheTopsForThePeriodAskedAndTheNotes()
		{
			SignedInSession.Run(() => AppModel.Ratings.Clear());
			SignedInSession.SetNextAnswer("Rating.FindUser", "{\"t\":{\"3\":{\"t\":[{\"u\":941,\"p\":6}]}},\"u\":[{\"i\":941,\"n\":\"Robber\"}]}");

			Assert.True(SignedInSession.Execute(() => new FindUserRatingCmd(RatingPeriod.ThisWeek, 941, 15)));

			// ThisWeek goes out as "r" 1, and the top keyed "3" lands under UserRobber.
			Assert.Equal(new[] { 1, 941, 15 }, new[] { "r", "u", "c" }.Select(k => (int)Sent.Body("Rating.FindUser")[k]));
			Assert.Equal(new long[] { 941 }, Entities(RatingPeriod.ThisWeek, RatingType.UserRobber));
			Assert.Equal("Robber", SignedInSession.Run(() => AppModel.UserNotes[941].UserName));
		}

		[Fact]
		public void FriendRatingIsAskedWhileATopIsMissingThenServedFromTheCache()
		{
			SignedInSession.Run(() => AppModel.Ratings.Clear());
			// Friend ids are read from the user's contacts, so the expected "f" list matches what
			// the command sends.
			var friends = SignedInSession.Run(() => { using (var user = AppModel.ReadUser()) return user.KnownUsers.FilterContacts(KnownUserWrapperReadOnly.ContactsFilter.Friends).ToList(); });
			// One top holds every friend plus 951, each with 5 points.
			var top = "{\"t\":[" + string.Join(",", friends.Concat(new long[] { 951 }).Select(u => "{\"u\":" + u + ",\"p\":5}")) + "]}";
			// The same top is placed under types 1 to 5, so after the first command no top for the
			// period is missing.
			SignedInSession.SetNextAnswer("Rating.GetFriendRating", "{\"t\":{" + string.Join(",", Enumerable.Range(1, 5).Select(t => "\"" + t + "\":" + top)) + "}}");
			var calls = Sent.Count("Rating.GetFriendRating");

			Assert.True(SignedInSession.Execute(() => new GetFriendRatingCmd(RatingPeriod.LastWeek)));
			Assert.True(SignedInSession.Execute(() => new GetFriendRatingCmd(RatingPeriod.LastWeek)));

			// Only one request was made, because the second command found every top cached.
			Assert.Equal(calls + 1, Sent.Count("Rating.GetFriendRating"));
			Assert.Equal(2, (int)Sent.Body("Rating.GetFriendRating")["p"]);
			Assert.Equal(friends, Sent.Body("Rating.GetFriendRating")["f"].Select(f => (long)f));
			// Contains is used instead of Equal because the friends come before 951 in the top.
			Assert.Contains(951L, Entities(RatingPeriod.LastWeek, RatingType.UserAttacker));
		}

		[Fact]
		public void PrizesOfARatingAreAskedOnceThenServedFromTheCache()
		{
			SignedInSession.Run(() => AppModel.Ratings.Clear());
			// Two prizes; the one at index 1 is worth 50 gold.
			SignedInSession.SetNextAnswer("Rating.GetPrizes", "{\"t\":4,\"p\":[{\"r\":{\"g\":100}},{\"r\":{\"g\":50}}]}");
			var calls = Sent.Count("Rating.GetPrizes");

			Assert.True(SignedInSession.Execute(() => new GetRatingPrizesCmd(RatingType.UserOccupant)));
			Assert.True(SignedInSession.Execute(() => new GetRatingPrizesCmd(RatingType.UserOccupant)));

			Assert.Equal(calls + 1, Sent.Count("Rating.GetPrizes"));
			// The body is the bare type number, 4 for UserOccupant.
			Assert.Equal(4, (int)Sent.Body("Rating.GetPrizes"));
			// GetPrize takes a zero-based place, so place 1 is the second prize, worth 50 gold.
			Assert.Equal(50d, SignedInSession.Run(() => AppModel.Ratings.GetPrize(RatingType.UserOccupant, 1).Resources.GoldMoney));
		}

		[Fact]
		public void PrizesOfSeveralRatingsAreAskedWhileOneIsMissingAndStoredUpToAnEntryWithout()
		{
			SignedInSession.Run(() =>
			{
				AppModel.Ratings.Clear();
				// An empty prize list is cached for UserAttacker before the command runs.
				AppModel.Ratings.UpdatePrizes(RatingType.UserAttacker, new System.Collections.Generic.List<Assets.Model.Base.Gameplay.LoyalityProgram.Data.UserPrize>());
			});
			// The entries are type 2 with one prize, type 3 with no "p", and type 1 with an empty
			// list.
			SignedInSession.SetNextAnswer("Rating.GetPrizes2", "[{\"t\":2,\"p\":[{\"r\":{\"g\":70}}]},{\"t\":3},{\"t\":1,\"p\":[]}]");

			Assert.True(SignedInSession.Execute(() => new GetRatingsPrizesCmd(RatingType.UserAttacker, RatingType.UserDefender, RatingType.UserRobber)));

			// All three types are asked for, sent as 1, 2 and 3, even though UserAttacker is
			// already cached.
			Assert.Equal(new[] { 1, 2, 3 }, Sent.Body("Rating.GetPrizes2").Select(t => (int)t));
			Assert.Equal(70d, SignedInSession.Run(() => AppModel.Ratings.GetPrize(RatingType.UserDefender, 0).Resources.GoldMoney));
			// Storing stops at the entry without prizes, so UserRobber stays null.
			Assert.Null(SignedInSession.Run(() => AppModel.Ratings.GetPrizes(RatingType.UserRobber)));
		}

		[Fact]
		public void UserRatingsAreCachedForTheUserInEachPeriod()
		{
			// From the "a" entry, l 3 becomes this week's attacker place and n 99 the all-time
			// attacker points, as asserted below.
			SignedInSession.SetNextAnswer("Rating.GetUserRatingsWithPosition", "{\"a\":{\"p\":12,\"l\":3,\"n\":99,\"e\":1},\"d\":{},\"r\":{},\"b\":{},\"o\":{}}");

			Assert.True(SignedInSession.Execute(() => new GetUserRatingsCmd(961)));

			Assert.Equal(961, (long)Sent.Body("Rating.GetUserRatingsWithPosition"));
			// User ratings are indexed by user id and period.
			Assert.Equal(3, SignedInSession.Run(() => AppModel.Ratings[961, RatingPeriod.ThisWeek].AttackerRating.Place));
			Assert.Equal(99, SignedInSession.Run(() => AppModel.Ratings[961, RatingPeriod.AllTime].AttackerRating.Points));
		}

		[Fact]
		public void GlobalMissionRatingLoadsTheTopThenItsPrizesAndIsServedFromTheCacheWhileFresh()
		{
			SignedInSession.SetNextAnswer("Rating.GetGlobalMissionRating", "{\"t\":{\"77\":{\"t\":[{\"u\":971,\"p\":30}]}}}");
			// The prize answer is used by the prize request that follows the top.
			SignedInSession.SetNextAnswer("Rating.GetPrizes", "{\"p\":[{\"r\":{\"g\":500}}]}");
			var calls = Sent.Count("Rating.GetGlobalMissionRating");

			GetGlobalMissionRatingCmd first = null;
			Assert.True(SignedInSession.Execute(() => first = new GetGlobalMissionRatingCmd(RatingType.GlobalMission, 7001, 2)));
			// Run again while the cached rating is fresh, it sends no new rating request.
			Assert.True(SignedInSession.Execute(() => new GetGlobalMissionRatingCmd(RatingType.GlobalMission, 7001, 2)));

			Assert.Equal(calls + 1, Sent.Count("Rating.GetGlobalMissionRating"));
			Assert.Equal(new[] { 7001, 2 }, new[] { "i", "l" }.Select(k => (int)Sent.Body("Rating.GetGlobalMissionRating")[k]));
			// The prize request asks for type 77, the key of the top in the answer.
			Assert.Equal(77, (long)Sent.Body("Rating.GetPrizes"));
			Assert.Equal(971, first.Dto.Top.Items.Single().EntityId);
			Assert.Equal(500d, first.Dto.Prize.Single().Resources.GoldMoney);
		}

		[Fact]
		public void GlobalMissionRatingWithNoTopsEndsWithoutARating()
		{
			SignedInSession.SetNextAnswer("Rating.GetGlobalMissionRating", "{\"t\":{}}");

			GetGlobalMissionRatingCmd cmd = null;
			Assert.True(SignedInSession.Execute(() => cmd = new GetGlobalMissionRatingCmd(RatingType.GlobalMission, 7004, 1)));

			// With no tops, Dto stays null even though the command succeeds.
			Assert.Null(cmd.Dto);
		}

		[Fact]
		public void GlobalMissionUserTopTakesTheFirstTopAndNoPrizesWithoutACachedRating()
		{
			// There is only one top, keyed 5, and the command takes the first one.
			SignedInSession.SetNextAnswer("Rating.GetGlobalMissionUserTopRating", "{\"t\":{\"5\":{\"t\":[{\"u\":981,\"p\":2}]}}}");

			GetGlobalMissionUserTopRatingCmd cmd = null;
			Assert.True(SignedInSession.Execute(() => cmd = new GetGlobalMissionUserTopRatingCmd(7002, 1)));

			Assert.Equal(7002, (int)Sent.Body("Rating.GetGlobalMissionUserTopRating")["i"]);
			Assert.Equal(981, cmd.Dto.Top.Items.Single().EntityId);
			// Prize is empty, not null.
			Assert.Empty(cmd.Dto.Prize);
		}

		[Fact]
		public void UserGlobalMissionRatingReadsThePositionAndPoints()
		{
			SignedInSession.SetNextAnswer("Rating.GetUserGlobalMissionRating", "{\"p\":4,\"i\":120}");

			GetUserGlobalMissionRatingCmd cmd = null;
			Assert.True(SignedInSession.Execute(() => cmd = new GetUserGlobalMissionRatingCmd(7003, 3)));

			Assert.Equal(new[] { 7003, 3 }, new[] { "i", "l" }.Select(k => (int)Sent.Body("Rating.GetUserGlobalMissionRating")[k]));
			// "p" is read as Position and "i" as Points.
			Assert.Equal(4, cmd.Response.Dto.Position);
			Assert.Equal(120, cmd.Response.Dto.Points);
		}

		[Fact]
		public void PostSignInCachesTheUsersRatingsAndTheRatingPrizes()
		{
			// "r" holds the user's ratings, and "p" maps type 12 to its prize list.
			SignedInSession.SetNextAnswer("PostSignIn", "{\"r\":{\"a\":{\"p\":8},\"d\":{},\"r\":{},\"b\":{},\"o\":{}},\"p\":{\"12\":[{\"r\":{\"g\":40}}]}}");

			Assert.True(SignedInSession.Execute(() => new PostSignInCmd()));

			Assert.Equal(8, SignedInSession.Run(() => AppModel.Ratings[AppModel.UserId, RatingPeriod.ThisWeek].AttackerRating.Points));
			// Type 12 lands under AllianceChallenges, where place 0 is worth 40 gold.
			Assert.Equal(40d, SignedInSession.Run(() => AppModel.Ratings.GetPrize(RatingType.AllianceChallenges, 0).Resources.GoldMoney));
		}
	}
}
