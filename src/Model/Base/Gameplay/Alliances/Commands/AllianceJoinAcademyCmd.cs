/*
 * Joins a chosen alliance's academy, routed to that alliance's segment. The wrapper's
 * academy-joining flag is raised as the command starts and cleared if the server reports an error.
 */
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Gameplay.Alliances.Notes;
using Assets.Model.Base.Network.GameServer;
using Assets.Model.Base.Network.GameServer.Dto;
using Json;

namespace Assets.Model.Base.Gameplay.Alliances.Commands
{
    public class AllianceJoinAcademyCmd : GameCmdNoResult<AllianceJoinAcademyCmd.Input>
    {
        public AllianceJoinAcademyCmd(AllianceNote note)
        {
            EventCategory = EventCategory.Alliance;
            Init("Alliance.JoinAcademy",new Input {AllianceId = note.Id}).SetSegment(note.SegmentId);
        }

        /// <summary>
        /// The flag is set before base.OnStarting, so it is already raised when the request goes
        /// out.
        /// </summary>
        protected override bool OnStarting()
        {
            using (var user = AppModel.EditUser())
            {
                user.Alliance.SetAcademyJoiningRequestProgress(true);
            }

            return base.OnStarting();
        }

        protected override void OnOk()
        {
            AppModel.Advertising.ReportJoinOrCreateAlliance();
        }

        /// <summary>
        /// Cancelling unconditionally clears the flag even without an alliance, unlike
        /// SetAcademyJoiningRequestProgress(false). The base error handling still runs afterwards.
        /// </summary>
        protected override void OnError(FaultDto faultDto)
        {
            using (var user = AppModel.EditUser())
            {
                user.Alliance.CancelAcademyJoiningRequestProgress();
            }

            base.OnError(faultDto);
        }

        public class Input
        {
            [JsonAttribute("i")]
            public long AllianceId;
        }
    }
}
