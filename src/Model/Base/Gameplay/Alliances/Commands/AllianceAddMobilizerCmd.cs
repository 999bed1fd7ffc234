/*
 * Sends mobilizers to an alliance, taking them from the user's count before the call and putting
 * them back on undo.
 */
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Alliances.Commands
{
    public class AllianceAddMobilizerCmd : UserEditCmd<AllianceAddMobilizerCmd.Input, Void>
    {
        private readonly Input _input;

        public AllianceAddMobilizerCmd(long allianceId, int mobilizersCount)
        {
            _input = new Input
            {
                AllianceId = allianceId,
                MobilizersCount = mobilizersCount
            };

            Init("Alliance.AddMobilizer",_input);
        }

        protected override void PreEdit(UserEditContext user, Input input)
        {
            // PreEdit and Undo are mirror images: with 10 mobilizers, sending 3 leaves 7, and Undo
            // restores 10.
            user.Alliance.UserMobilizersCount -= _input.MobilizersCount;
        }

        protected override bool Undo(UserEditContext user, Input input)
        {
            user.Alliance.UserMobilizersCount += _input.MobilizersCount;
            return false;
        }

        public class Input
        {
            [JsonAttribute("a")]
            public long AllianceId;

            [JsonAttribute("c")]
            public int MobilizersCount;
        }
    }
}
