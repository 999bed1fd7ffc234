/*
 * Accepts a relationship request from another alliance. If a matching request is stored, that
 * alliance's known-alliance entry is marked active with the request's type and the current server
 * time, creating the entry when absent.
 */
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Alliances.Commands
{
    public class AllianceRelationshipAcceptCmd : AllianceCmd<long>
    {
        private readonly long _allianceId;

        public AllianceRelationshipAcceptCmd(long allianceId)
        {
            _allianceId = allianceId;
            Init("Alliance.AcceptRelationship", allianceId);
        }

        protected override void OnOkPartial()
        {
            using (var user = AppModel.EditUser())
            {
                // The request supplies the relationship type; with no stored request nothing is
                // activated, but the removal below still runs.
                var request = user.Alliance.KnownAlliances.GetRequest(_allianceId);
                if (request != null)
                {
                    var knownAlliance = user.Alliance.KnownAlliances[_allianceId];
                    if (knownAlliance != null)
                    {
                        // An existing entry keeps its active-state object if it has one; only Type
                        // and ActivatedDate are overwritten.
                        if (knownAlliance.ActiveState == null)
                        {
                            knownAlliance.ActiveState = new KnownAllianceStateActive();
                        }
                        knownAlliance.ActiveState.Type = request.Type;
                        knownAlliance.ActiveState.ActivatedDate = AppModel.ServerTime.UtcNow;
                    }
                    else
                    {
                        knownAlliance = new KnownAlliance
                        {
                            AllianceId = _allianceId,
                            ActiveState = new KnownAllianceStateActive
                            {
                                Type = request.Type,
                                ActivatedDate = AppModel.ServerTime.UtcNow,
                            }
                        };

                        user.Alliance.KnownAlliances.AddKnownAlliance(knownAlliance);
                    }
                }

                // Runs in every case, so a matching request never outlives the accept.
                user.Alliance.KnownAlliances.RemoveKnownAllianceRequest(_allianceId);
            }
        }
    }
}
