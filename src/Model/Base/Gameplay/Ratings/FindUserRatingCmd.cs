/*
 * Server command Rating.FindUser, which asks for a user's place in the rating of a chosen period.
 * Output carries no period, so the constructor keeps it in _period. OnOk uses it to store the
 * returned tops under that period, after updating the weekly times and before merging the user
 * notes.
 */
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Ratings
{
	public class FindUserRatingCmd : GameCmd<FindUserRatingCmd.Input, FindUserRatingCmd.Output>
    {
        private readonly RatingPeriod _period;

        public FindUserRatingCmd(RatingPeriod period, long userId, int count)
        {
            _period = period;
            Init("Rating.FindUser",
                new Input{ RatingPeriod = period, UserId = userId, Count = count});
        }

        protected override void OnOk(Output result)
        {
			AppModel.Ratings.UpdateTime(result.LastWeekRatingTime, result.ThisWeekRatingTime);
            AppModel.Ratings.Update(_period, result.Tops);
            AppModel.UserNotes.Update(result.UserNotes);
        }

        public class Input
        {
            [JsonAttribute("r")]
            public RatingPeriod RatingPeriod;

            [JsonAttribute("u")]
            public long UserId;

            [JsonAttribute("c")]
            public int Count;
        }

        public class Output
        {
			[JsonAttribute("c")]
			public System.DateTime? ThisWeekRatingTime;
			[JsonAttribute("l")]
			public System.DateTime? LastWeekRatingTime;
			[JsonAttribute("t")]
			public Dictionary<int, RatingTop> Tops;
            [JsonAttribute("u")]
            public System.Collections.Generic.List<UserNote> UserNotes;
        }
    }
}
