/*
 * Asks the server for another user's profile by user id, tagged with a segment id. On success it
 * merges the returned user note and alliance note into the app-wide note stores.
 */
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Achievements;
using Assets.Model.Base.Gameplay.Alliances.Notes;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Users.Commands
{
    public class UserProfileVisitCmd : GameCmd<long, UserProfileVisitCmd.Output>
    {
        public UserProfileVisitCmd(long userId, int segmentId)
        {
            // SetSegment is chained onto the result of Init, so Init runs first.
            Init("VisitUserProfile", userId).SetSegment(segmentId);
        }

        protected override void OnOk(Output result)
        {
            AppModel.UserNotes.Update(result.UserNote);
            AppModel.AllianceNotes.Update(result.AllianceNote);
        }

		public class Output
        {
            /// <summary>
            /// The short JSON keys must match the server reply; experience, achievements, rating
            /// points and played days are deserialized, but OnOk reads only the two notes.
            /// </summary>
            [Json.JsonAttribute("t")] public UserNote UserNote;
            [Json.JsonAttribute("e")] public AllianceNote AllianceNote;
            [Json.JsonAttribute("x")] public long Experience;
            [Json.JsonAttribute("a")] public List<Achievement> Achievements;
            [Json.JsonAttribute("ra")] public long RatingAttackerPoints;
            [Json.JsonAttribute("rd")] public long RatingDefenderPoints;
            [Json.JsonAttribute("rr")] public long RatingRobberPoints;
            [Json.JsonAttribute("ro")] public long RatingOccupantPoints;
            [Json.JsonAttribute("rb")] public long RatingRaidsPoints;
            [Json.JsonAttribute("d")] public long PlayedDays;
        }
    }
}
