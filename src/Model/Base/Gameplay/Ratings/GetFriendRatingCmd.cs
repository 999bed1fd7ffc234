/*
 * Requests the friends' ratings for one period, but answers from the local rating cache when it
 * can. The friend ids are read once at construction, inside a ReadUser scope, from the known
 * users' Friends contacts. Those same ids go into the request and drive the cache check.
 * OnStarting returns true exactly when it has filled the response from cache, and OnOk stores
 * server tops under the captured period.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Gameplay.Misc;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Ratings
{
	public class GetFriendRatingCmd : GameCmd<GetFriendRatingCmd.Input, GetFriendRatingCmd.Output>
    {
        private readonly RatingPeriod _period;
        private readonly List<long> _firendUserIds;

        public GetFriendRatingCmd(RatingPeriod period)
        {
            using (var ur = AppModel.ReadUser())
            {
                _period = period;
                _firendUserIds = ur.KnownUsers.FilterContacts(KnownUserWrapperReadOnly.ContactsFilter.Friends).ToList();
                Init("Rating.GetFriendRating",
                    new Input { RatingPeriod = period, FriendUserIds = _firendUserIds });
            }
        }

        protected override bool OnStarting()
        {
            // The five user rating types that make up a friend rating; both the cache check and
            // the cached response cover exactly these.
            var ratingTypes = new[]
            {
                RatingType.UserAttacker,
                RatingType.UserDefender,
                RatingType.UserRobber,
                RatingType.UserOccupant,
                RatingType.UserRaids
            };

            // A type with no cached top sends the request.
            bool allFriendsIsContainedOnCacheCurrentRating = ratingTypes.Select(rating => AppModel.Ratings[_period, rating])
                .All(top => top != null && _firendUserIds.Select(firendUserId => top.Items.Find(i => i.EntityId == firendUserId)).All(ratingItem => ratingItem != null));

            // The cache is used only if all five tops exist and each one contains every friend.
            // For example, one friend missing from the UserRobber top sends the request. An empty
            // friend list passes whenever all five tops exist.
            if (allFriendsIsContainedOnCacheCurrentRating)
            {
                // Builds new tops that hold only the friends' items, in cached order, keyed by the
                // int value of each rating type.
                var tops = new Dictionary<int, RatingTop>();
                foreach (var rating in ratingTypes)
                {
                    RatingTop oldTop = AppModel.Ratings[_period, rating];
                    tops.Add((int) rating, new RatingTop { Items = new List<RatingItem>()});
                    foreach (var item in oldTop.Items)
                    {
                        if(_firendUserIds.Contains(item.EntityId))
                            tops[(int) rating].Items.Add(item);
                    }
                }

                // The cached weekly times are reused, so the cached Output has the same fields a
                // server Output would.
                Response.InitFromCache(new Output{LastWeekRatingTime = AppModel.Ratings.LastWeekRatingTime, ThisWeekRatingTime = AppModel.Ratings.ThisWeekRatingTime, Tops = tops});
            }

            return allFriendsIsContainedOnCacheCurrentRating;
        }

        protected override void OnOk(Output result)
        {
			AppModel.Ratings.UpdateTime(result.LastWeekRatingTime, result.ThisWeekRatingTime);
            // The period comes from the field set at construction, because Output has none.
            AppModel.Ratings.Update(_period, result.Tops);
        }

        public class Input
        {
            [JsonAttribute("p")]
            public RatingPeriod RatingPeriod;

            [JsonAttribute("f")]
            public List<long> FriendUserIds;
        }

        public class Output
        {
			[JsonAttribute("c")]
			public System.DateTime? ThisWeekRatingTime;
			[JsonAttribute("l")]
			public System.DateTime? LastWeekRatingTime;
			[JsonAttribute("t")]
			public Dictionary<int, RatingTop> Tops;
        }
    }
}
