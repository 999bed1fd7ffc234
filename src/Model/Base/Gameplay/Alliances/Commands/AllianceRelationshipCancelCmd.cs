/*
 * Cancels a relationship this alliance initiated. It removes any incoming request from that
 * alliance and flags the initiating state as cancelling.
 */
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Alliances.Commands
{
    public class AllianceRelationshipCancelCmd : AllianceCmd<long>
    {
        private readonly long _allianceId;

        public AllianceRelationshipCancelCmd(long allianceId)
        {
            _allianceId = allianceId;
            Init("Alliance.CancelRelationship", allianceId);
        }

        protected override void OnOkPartial()
        {
            using (var user = AppModel.EditUser())
            {
                user.Alliance.KnownAlliances.RemoveKnownAllianceRequest(_allianceId);

                // With no known-alliance entry or no initiating state, only the request removal
                // takes effect.
                var knownAlliance = user.Alliance.KnownAlliances[_allianceId];
                if (knownAlliance != null)
                {
                    if (knownAlliance.InitiatingState != null)
                    {
                        knownAlliance.InitiatingState.Cancelling = true;
                    }
                }
            }
        }
    }
}
