/*
 * Asks to join an alliance, sending the call to the alliance's segment taken from its cached note.
 * The server answers with a pending request, a membership, or both. A membership makes the user a
 * Recruit of that alliance locally and starts loading it.
 */
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Alliances.Commands
{
    public class AddAllianceRequestCmd : GameCmd<AddAllianceRequestCmd.Input, AddAllianceRequestCmd.Output>
    {
        private readonly long _allianceId;

        /// <summary>
        /// AllianceNotes must already hold a note for allianceId; the constructor reads its
        /// SegmentId for routing.
        /// </summary>
        public AddAllianceRequestCmd(long allianceId)
        {
            _allianceId = allianceId;
            EventCategory = EventCategory.Alliance;
            Init("Alliance.AddRequest", new Input
            {
                AllianceId = allianceId
            })
            .SetSegment(AppModel.AllianceNotes[allianceId].SegmentId);
        }

        protected override void OnOk(Output result)
        {
            using (var user = AppModel.EditUser())
            {
                if (result.AllianceRequest != null)
                {
                    user.Alliance.AddUserRequest(result.AllianceRequest);
                }

                // A returned member means the join took effect. UserAllianceId is set before
                // RefreshAlliance because RefreshAlliance branches on it: with no alliance loaded
                // it goes on to load this one.
                if (result.AllianceMember != null)
                {
                    user.Alliance.UserAllianceId = _allianceId;
                    user.Alliance.UserRankId = AllianceMemberRankId.Recruit;
                    user.Alliance.RefreshAlliance();
                }

            }
        }

        public class Input
        {
            [JsonAttribute("a")]
            public long AllianceId;
        }

        public class Output
        {
            [JsonAttribute("r")]
            public UserAllianceRequest AllianceRequest;
            [JsonAttribute("m")]
            public AllianceMember AllianceMember;
        }
    }
}
