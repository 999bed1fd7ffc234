/*
 * Sends a CollectMineResources request for one mine location and updates the client copy once the
 * server answers successfully. The constructor looks up the mine's note to get the id and segment
 * the request is routed with, so that note must already be loaded. OnOk then shows a reward
 * notification for artifact mines and stamps the local last collection time.
 */
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Network.GameServer;
using Assets.Model.Base.Gameplay.Static.Data;
using Json;

namespace Assets.Model.Base.Gameplay.Locations.Mines
{
    public class CollectMineResourcesCmd : GameCmd<CollectMineResourcesCmd.Input, CollectMineResourcesCmd.Output>
    {
        readonly Location _location;

        public CollectMineResourcesCmd(Location location)
        {
            _location = location;
            var mineNote = AppModel.LocationNotes.GetMineById(location.Id);

            EventCategory = EventCategory.Locations;

            Init("CollectMineResources", new Input { LocationId = mineNote.Id }).SetSegment(mineNote.SegmentId);
        }

        protected override void OnOk(Output result)
        {
            MineType mineType = StaticData.Current.MineData.GetMineType(_location.GameData.MineData.TypeId);
            // Only artifact mines get a notification, and an ArtifactTypeId of zero in the reply
            // means no artifact was received.
            if (mineType.ResourceType != null && mineType.ResourceType.Value == ResourceTypeId.Artifacts)
            {
                if (result.ArtifactTypeId == 0)
                    AppModel.Notifications.Push("mine-collectResource_noArtifact", NotificationGroupId.Rewards);
                else
                    AppModel.Notifications.Push("mine-collectResource_artifactRecieved", NotificationGroupId.Rewards);
            }

            // Stamping server time restarts the accumulation that the mine calculations in
            // LocationWrapperReadOnly measure from LastCollectionTime.
            _location.GameData.MineData.LastCollectionTime = AppModel.ServerTime.UtcNow;
        }

        public class Input
        {
            [JsonAttribute("i")]
            public long LocationId;
        }

        public class Output
        {
            [JsonAttribute("a")]
            public int ArtifactTypeId;
        }
    }
}
