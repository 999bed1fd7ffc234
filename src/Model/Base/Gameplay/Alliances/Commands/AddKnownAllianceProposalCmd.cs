/*
 * Asks the server for a known-alliance proposal of the given type and, on a partial OK, stores the
 * returned proposal in place of any previous one.
 */
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Alliances.Commands
{
    public class AddKnownAllianceProposalCmd : AllianceCmd<AddKnownAllianceProposalCmd.Input, KnownAllianceProposal>
    {
        public AddKnownAllianceProposalCmd(KnownAllianceType type)
        {
            EventCategory = EventCategory.None;
            Init("Alliance.AddKnownAllianceProposal", new Input { Type = type });
        }

        protected override void OnOkPartial(KnownAllianceProposal output)
        {
            using (var user = AppModel.EditUser())
            {
                user.Alliance.KnownAlliances.Proposal = output;
            }
        }
        
        public class Input
        {
            [JsonAttribute("t")]
            public KnownAllianceType Type;
        }
    }
}
