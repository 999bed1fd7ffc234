/*
 * Per-segment game-server request "GetOwnLocations" for the given location ids, sent to the chosen
 * segment through SetSegment. The reply carries locations and user notes. OnOk merges the notes
 * into AppModel.UserNotes, while GetOwnLocationsCmd reads the locations from Response.Dto.
 */
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Locations {
    public class GetOwnLocationsFromSegmentCmd : GameCmd<GetOwnLocationsFromSegmentCmd.Input, GetOwnLocationsFromSegmentCmd.Output> {
        public GetOwnLocationsFromSegmentCmd(List<long> ids, int segmentId) {
            Init("GetOwnLocations", new Input() { LocationIds = ids }).SetSegment(segmentId);
        }

        protected override void OnOk(Output result) {
            AppModel.UserNotes.Update(result.UserNotes);
        }

        public class Input {
            [Json.Json("l")]
            public List<long> LocationIds;
        }

        public class Output {
            [Json.Json("l")]
            public List<Location> Locations;
            [Json.Json("u")]
            public List<UserNote> UserNotes;
        }
    }
}
