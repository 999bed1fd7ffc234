/*
 * Withdraws a pending termination by flagging the known alliance's terminating state as
 * cancelling. Nothing changes if there is no entry or no terminating state.
 */
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Alliances.Commands
{
    public class AllianceRelationshipCancelTerminateCmd : AllianceCmd<long>
    {
        private readonly long _allianceId;

        public AllianceRelationshipCancelTerminateCmd(long allianceId)
        {
            _allianceId = allianceId;
            Init("Alliance.CancelTerminateRelationship", allianceId);
        }

        protected override void OnOkPartial()
        {
            using (var user = AppModel.EditUser())
            {
                var knownAlliance = user.Alliance.KnownAlliances[_allianceId];
                if (knownAlliance != null)
                {
                    if (knownAlliance.TerminatingState != null)
                    {
                        knownAlliance.TerminatingState.Cancelling = true;
                    }
                }
            }
        }
    }
}
