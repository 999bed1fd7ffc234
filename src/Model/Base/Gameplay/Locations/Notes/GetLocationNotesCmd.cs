/*
 * Fetches location notes for a list of location ids from the game server and, on success, passes
 * the whole returned list unfiltered to AppModel.LocationNotes.Update.
 */
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Misc;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Locations.Notes
{
    public class GetLocationNotesCmd : GameCmd<GetLocationNotesCmd.Input, List<LocationNote>>
    {
        public GetLocationNotesCmd(List<long> locationIds)
        {
            Init("GetLocationNotes", new Input { LocationIds = locationIds });
        }

        protected override void OnOk(List<LocationNote> result)
        {
            AppModel.LocationNotes.Update(result);
        }
            
        public class Input
        {
            [JsonAttribute("i")]
            public List<long> LocationIds;
        }
    }
}
