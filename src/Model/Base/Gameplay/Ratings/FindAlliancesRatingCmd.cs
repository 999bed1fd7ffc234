/*
 * Server command Rating.FindAlliances, which searches alliances by name for at most count results
 * and always asks for short names. The response's tops go into the all-time rating, and its weekly
 * times update the rating times. Its alliance notes and the owners' user notes are merged into
 * their stores.
 */
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Alliances.Notes;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Ratings
{
	public class FindAlliancesRatingCmd : GameCmd<FindAlliancesRatingCmd.Input, FindAlliancesRatingCmd.Output>
    {
        public FindAlliancesRatingCmd(string name, int count)
        {
			Init("Rating.FindAlliances",
                new Input{ Name = name, MaxCount = count, WithShortNames = true});
        }

        protected override void OnOk(Output result)
        {
            AppModel.Ratings.Update(RatingPeriod.AllTime, result.Tops);
			AppModel.Ratings.UpdateTime(result.LastWeekRatingTime, result.ThisWeekRatingTime);
			AppModel.AllianceNotes.Update(result.AllianceNotes);
			// Alliance owners arrive as user notes, so they are merged into the user note store.
			AppModel.UserNotes.Update(result.AllianceOwners);
        }

        public class Input
        {
            [JsonAttribute("n")]
            public string Name;

            /// <summary>
            /// The constructor never sets this, so the request always carries 0.
            /// </summary>
            [JsonAttribute("f")]
            public int IndexFrom;

            [JsonAttribute("c")]
            public int MaxCount;

            [JsonAttribute("s")]
            public bool WithShortNames;
        }

        public class Output
        {
			[JsonAttribute("c")]
			public System.DateTime? ThisWeekRatingTime;
			[JsonAttribute("l")]
			public System.DateTime? LastWeekRatingTime;
			[JsonAttribute("t")]
			public Dictionary<int, RatingTop> Tops;
            [JsonAttribute("a")]
            public System.Collections.Generic.List<AllianceNote> AllianceNotes;
            [JsonAttribute("o")]
            public System.Collections.Generic.List<UserNote> AllianceOwners;
        }
    }
}
