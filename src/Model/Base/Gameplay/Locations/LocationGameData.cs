/*
 * Serialized state of one location: revision, normalization time, map position, name, occupant
 * user and alliance, and optional data blocks for mine, tower, world, stats, wonder and monster.
 * SetClientPos lets the client move the shown position and set a z order while keeping the first
 * MapPos as OriginalPos.
 */
using System;
using Assets.Model.Base.Gameplay.Locations.Mines;
using Assets.Model.Base.Gameplay.Locations.Monsters;
using Assets.Model.Base.Gameplay.Locations.Wonder;
using Assets.Model.Base.Gameplay.Locations.Towers;
using Assets.Model.Base.Gameplay.Locations.World;
using Assets.Model.Base.Gameplay.Map;
using Json;

namespace Assets.Model.Base.Gameplay.Locations {
    public class LocationGameData {
        [Json.Json("f")]
        public bool Finalized;
        [Json.Json("r")]
        public long Revision;
        [Json.Json("t")]
        public DateTime NormalizationTime;
        [Json.Json("m")]
        public MapPos MapPos;
        /// <summary>
        /// ZPos has no Json attribute. In this class it is set only by SetClientPos.
        /// </summary>
        public int ZPos { get; private set; }
        [Json.Json("n")]
        public string Name;
        [Json.Json("o")]
        public long? OccupantUserId;
        [Json.Json("c")]
        public long? OccupantAllianceId;
        [Json.Json("d")]
        public DateTime? OccupationStartTime;
        [Json.Json("md")]
        public LocationMineData MineData;
        [Json.Json("td")]
        public LocationTowerData TowerData;
        [Json.Json("wd")]
        public LocationWorldData WorldData;
        [Json.Json("sd")]
        public LocationStatsData StatsData;
        [Json.Json(".ad")]
        public LocationWonderData WonderData;
        [Json.Json(".md")]
        public LocationMonsterData MonsterData;
        MapPos _originalPos;
        /// <summary>
        /// Equals MapPos until SetClientPos has been called.
        /// </summary>
        public MapPos OriginalPos { get { return _originalPos ?? MapPos; } private set { _originalPos = value; } }

        public void SetClientPos(MapPos pos, int zPos) {
            // Only the first call saves the position, so later calls keep the position from before
            // any client move.
            if (_originalPos == null)
                _originalPos = MapPos;
            MapPos = pos;
            ZPos = zPos;
        }
    }
}
