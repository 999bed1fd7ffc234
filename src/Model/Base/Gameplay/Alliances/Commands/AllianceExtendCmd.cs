/*
 * Buys an alliance extension. Only its id is sent, while the whole extension is kept so its price
 * can be charged and refunded.
 */
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Alliances.Commands
{
    public class AllianceExtendCmd : UserEditCmd<AllianceExtendCmd.Input, Void>
    {
        private readonly AllianceExtension _extension;

        public AllianceExtendCmd(long allianceId, AllianceExtension extension)
        {
            _extension = extension;
            EventCategory = EventCategory.Alliance;
            Init("Alliance.Extend",new Input
            {
                AllianceId = allianceId,
                ExtensionId = extension.Id
            });
        }

        protected override void PreEdit(UserEditContext user, Input input)
        {
            // The price is taken from the user's resources up front; Undo adds the same price
            // back.
            user.Resources.Substract(_extension.Price);
        }

        protected override bool Undo(UserEditContext user, Input input)
        {
            user.Resources.Add(_extension.Price);
            return false;
        }

        public class Input
        {
            [JsonAttribute("a")]
            public long AllianceId;

            [JsonAttribute("i")]
            public int ExtensionId;
        }
    }
}
