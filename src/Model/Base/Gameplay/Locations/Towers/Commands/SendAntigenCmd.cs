/*
 * Asks the server to move antigen between two towers and changes the local tower data only once
 * the server answers OK. Only the tower ids and the full amount are sent; the penalised amount
 * stays on the client.
 */
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Locations.Towers.Commands
{
    /// <summary>
    /// Sends antigen from one tower to another. The target receives the amount less the distance
    /// penalty when the caller knows it, else the whole amount.
    /// </summary>
    public class SendAntigenCmd : GameCmd<SendAntigenCmd.Input, Void>
    {
        private readonly Location _source;
        private readonly Location _target;
        private readonly int _amount;
        private readonly int? _amountWithPenalty;

        public SendAntigenCmd(Location source, Location target, int amount, int? amountWithPenalty)
        {
            _source = source;
            _target = target;
            _amount = amount;
            _amountWithPenalty = amountWithPenalty;
            Init("SendAntigen", new Input { SourceTowerId = source.Id, TargetTowerId = target.Id, Amount = amount });
        }

        protected override void OnOk(Void result)
        {
            // Towers without tower data are left unchanged on either side.
            if (_source.GameData.TowerData != null)
                _source.GameData.TowerData.Antigen -= _amount;
            if (_target != null && _target.GameData.TowerData != null)
                _target.GameData.TowerData.Antigen += _amountWithPenalty ?? _amount;
        }

        public class Input
        {
            [JsonAttribute("s")]
            public long SourceTowerId;

            [JsonAttribute("t")]
            public long TargetTowerId;

            [JsonAttribute("a")]
            public int Amount;
        }
    }
}
