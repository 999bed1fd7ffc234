/*
 * Proposes a relationship of a given type with another alliance. On success it records an
 * initiating state on the known-alliance entry, creating the entry if none exists.
 */
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Alliances.Commands
{
    public class AllianceRelationshipInitiateCmd : AllianceCmd<AllianceRelationshipInitiateCmd.Input>
    {
        private readonly long _allianceId;
        private readonly KnownAllianceType _type;

        public AllianceRelationshipInitiateCmd(long allianceId, KnownAllianceType type)
        {
            _allianceId = allianceId;
            _type = type;
            Init("Alliance.InitiateRelationship", new Input
            {
                AllianceId = allianceId,
                Type = type
            });
        }

        protected override void OnOkPartial()
        {
            using (var user = AppModel.EditUser())
            {
                var knownAlliance = user.Alliance.KnownAlliances[_allianceId];
                if (knownAlliance != null)
                {
                    // Replaces any earlier initiating state, so a second proposal overwrites the
                    // type of the first.
                    knownAlliance.InitiatingState = new KnownAllianceStateInitiating {Type = _type};
                }
                else
                {
                    knownAlliance = new KnownAlliance
                    {
                        AllianceId = _allianceId,
                        InitiatingState = new KnownAllianceStateInitiating {Type = _type},
                    };
                    user.Alliance.KnownAlliances.AddKnownAlliance(knownAlliance);
                }
            }
        }

        public class Input
        {
            [JsonAttribute("a")]
            public long AllianceId;

            [JsonAttribute("t")]
            public KnownAllianceType Type;
        }
    }
}
