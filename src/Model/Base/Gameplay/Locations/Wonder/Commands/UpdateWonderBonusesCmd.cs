using System.Collections.Generic;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Locations.Wonder.Commands
{
    /// <summary>
    /// The wonder's holder gives out its bonuses: a wonder bonus id for each alliance id. The
    /// location and its note take the new bonuses once the server accepts them.
    /// </summary>
    public class UpdateWonderBonusesCmd : GameCmd<UpdateWonderBonusesCmd.Input, Void>
    {
        private readonly Location _location;
        private readonly Dictionary<long, int> _bonuses;

        public UpdateWonderBonusesCmd(Location location, Dictionary<long, int> bonuses)
        {
            _location = location;
            _bonuses = bonuses;
            Init("UpdateWonderBonuses", new Input { LocationId = location.Id, Bonuses = bonuses });
        }

        protected override void OnOk(Void result)
        {
            if (_location.GameData.WonderData != null)
                _location.GameData.WonderData.Bonuses = _bonuses;
            AppModel.LocationNotes.Update(_location.Id, note =>
            {
                if (note.WonderInfo != null)
                    note.WonderInfo.Bonuses = _bonuses;
            });
        }

        public class Input
        {
            [JsonAttribute("i")]
            public long LocationId;

            [JsonAttribute("b")]
            public Dictionary<long, int> Bonuses;
        }
    }
}
