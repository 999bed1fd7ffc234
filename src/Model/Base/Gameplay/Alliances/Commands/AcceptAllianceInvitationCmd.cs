/*
 * Accepts a pending invitation to join an alliance. Validate rejects the call if the user is
 * already in an alliance or holds no invitation from it. On success only the invitation is removed
 * locally, and joining is reported to advertising; a full user refresh just reports.
 */
using System.Linq;
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Alliances.Commands
{
    public class AcceptAllianceInvitationCmd : UserEditCmd<long, Void>
    {
        private long _allianceId;

        public AcceptAllianceInvitationCmd(long allianceId)
        {
            _allianceId = allianceId;
            EventCategory = EventCategory.Alliance;
            Init("Alliance.AcceptInvitation", allianceId);
        }

        /// <summary>
        /// Both checks read local state: UserAllianceId must be null and an invitation with a
        /// matching AllianceId must exist, else a ClientLogicException with the matching error code
        /// is thrown.
        /// </summary>
        protected override void Validate(UserReadContext user, long allianceId)
        {
            if (user.Alliance.UserAllianceId != null)
            {
                throw new ClientLogicException(ErrorCode.Alliance_UserAlreadyInAlliance, "User already in alliance");
            }

            var invitation = user.Alliance.UserAllainceInvitations.FirstOrDefault(i => i.AllianceId == allianceId);
            if (invitation == null)
            {
                throw new ClientLogicException(ErrorCode.Alliance_InvitationNotFound,
                    "Alliance invitation not found.");
            }
        }

        protected override void Edit(UserEditContext user, long input, Void output)
        {
            user.Alliance.RemoveUserInvitation(_allianceId);

            AppModel.Advertising.ReportJoinOrCreateAlliance();
        }

        protected override void EditOnFullUserRefresh(UserEditContext user, long input, Void output)
        {
            AppModel.Advertising.ReportJoinOrCreateAlliance();
        }
    }
}
