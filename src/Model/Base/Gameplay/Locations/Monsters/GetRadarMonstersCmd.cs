/*
 * Requests radar monsters for the given levels around the user's map position. The requested
 * levels are kept in a field so that OnOk can hand them, together with the returned notes, to
 * AppModel.LocationNotes.UpdateRadarMonsters, which thus knows which level set the result answers.
 */
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Locations.Monsters
{
    public class GetRadarMonstersCmd : GameCmd<GetRadarMonstersCmd.Input, List<LocationNote>>
    {
        private readonly int[] _selectedLevels;

        public GetRadarMonstersCmd(int[] requestedLevels, MapPos userMapPos)
        {
            _selectedLevels = requestedLevels;
            Init("GetRadarMonsters", new Input { Levels = requestedLevels, UserMapPos = userMapPos});
        }

        protected override void OnOk(List<LocationNote> result)
        {
            AppModel.LocationNotes.UpdateRadarMonsters(result, _selectedLevels);
        }

        public class Input
        {
            [JsonAttribute("l")]
            public int[] Levels;

            [JsonAttribute("p")]
            public MapPos UserMapPos;
        }
    }
}
