/*
 * Server command Rating.FindAlliance, which sends an alliance id and a count and is tagged with
 * the social analytics category. On success it stores the returned tops as the all-time rating and
 * updates the weekly rating times. It then merges the user notes and alliance notes that the
 * response carries.
 */
using System.Collections.Generic;
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Gameplay.Alliances.Notes;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Ratings
{
	public class FindAllianceRatingCmd : GameCmd<FindAllianceRatingCmd.Input, FindAllianceRatingCmd.Output>
    {
        public FindAllianceRatingCmd(long allianceId, int count)
        {
			EventCategory = EventCategory.Social;
            Init("Rating.FindAlliance",
                new Input{ AllianceId = allianceId, Count = count});
        }

        protected override void OnOk(Output result)
        {
            // The tops are always stored under AllTime. Tops is keyed by the int value of the
            // rating type, the same way GetFriendRatingCmd builds it.
            AppModel.Ratings.Update(RatingPeriod.AllTime, result.Tops);
			AppModel.Ratings.UpdateTime(result.LastWeekRatingTime, result.ThisWeekRatingTime);
			AppModel.UserNotes.Update(result.UserNotes);
			AppModel.AllianceNotes.Update(result.AllianceNotes);
        }

        public class Input
        {
            [JsonAttribute("a")]
            public long AllianceId;
            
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
            [JsonAttribute("a")]
            public System.Collections.Generic.List<AllianceNote> AllianceNotes;
        }
    }
}
