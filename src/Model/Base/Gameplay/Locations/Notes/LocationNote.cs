/*
 * Compact JSON-serialized summary of a map location that can be built from, or refreshed with, a
 * full Location. FromLocation creates a new note and also sets RawIcon for each kind of data
 * present. Update overwrites fields on an existing note but leaves RawIcon untouched, so Icon then
 * derives a name from mine or tower info. Kind flags test which optional info object is present,
 * and SetClientPos moves the note to a display position while remembering the server position
 * once.
 */
using System;
using Assets.Model.Base.Gameplay.Locations.Mines;
using Assets.Model.Base.Gameplay.Locations.Monsters;
using Assets.Model.Base.Gameplay.Locations.Wonder;
using Assets.Model.Base.Gameplay.Locations.Towers;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Misc;
using Assets.Model.Base.Gameplay.Users;
using Json;

namespace Assets.Model.Base.Gameplay.Locations.Notes
{
    public class LocationNote : INote
    {
        [JsonAttribute("i")]
        public long Id { get; set; }

        [JsonAttribute("v")]
        public long Revision;

        [JsonAttribute("m")]
        public MapPos MapPos;

        [JsonAttribute("a")]
        public string Name;

        [JsonAttribute("o")]
        public long? OccupantUserId;

        [JsonAttribute("c")]
        public long? OccupantAllianceId;

        [JsonAttribute("d")]
        public DateTime? OccupationStartTime;

        [JsonAttribute("g")]
        public int SegmentId { get; set; }

        [JsonAttribute("h")]
        public long Hash { get; set; }

        [JsonAttribute("n")]
        public LocationNoteMineData MineInfo;

        [JsonAttribute("t")]
        public LocationNoteTowerData TowerInfo;

        [JsonAttribute(".w")]
        public LocationNoteWonderData WonderInfo;

        [JsonAttribute(".m")]
        public LocationNoteMonsterData MonsterInfo;

        [JsonAttribute(".l")]
        public string RawIcon;

        [JsonSkip]
        public string Icon
        {
            get 
            {
                // An explicit RawIcon wins. Mine info is checked before tower info, so a mine
                // gives the prefix plus its type id and a tower the prefix plus its level, e.g.
                // level 3 gives gm_t_03. Wonders and monsters without RawIcon get null.
                if (!string.IsNullOrEmpty(RawIcon))
                    return RawIcon;
                if(MineInfo != null)
                    return "loc_icon_"+ MineInfo.TypeId;
                if(TowerInfo != null)
                    return "gm_t_0" + TowerInfo.Level;
                return null;
            }
        }
        /// <summary>
        /// Set only through SetClientPos, so it stays 0 until a client position is given.
        /// </summary>
        public int ZPos { get; private set; }

        MapPos _originalPos;

        public MapPos OriginalPos
        {
            // Falls back to MapPos until a client position has been set.
            get { return _originalPos ?? MapPos; }
            private set { _originalPos = value; }
        }

        public void SetClientPos(MapPos pos, int zPos)
        {
            // Only the first call saves the server position, so later calls keep that original
            // instead of the previous client position.
            if (_originalPos == null)
                _originalPos = MapPos;

            MapPos = pos;
            ZPos = zPos;
        }

        public bool IsMine {get { return MineInfo != null; }}
        
        public bool IsMonster {get { return MonsterInfo != null; }}
        
        public bool IsTower {get { return TowerInfo != null; }}
        
        public bool IsWonder {get { return WonderInfo != null; }}

        public LocationNote(){}

        /// <summary>
        /// A null section on the location leaves this note's current info unchanged, so the kind
        /// flags never turn false through this method. SegmentId, Hash and RawIcon are not touched
        /// here either.
        /// </summary>
        public void Update(Location location)
        {
            this.Id = location.Id;
            this.Revision = location.GameData.Revision;
            this.MapPos = location.GameData.MapPos;
            this.Name = location.GameData.Name;

            if (location.GameData.MineData != null)
                this.MineInfo = CreateLocationNoteMineData(location.GameData.MineData);

            if (location.GameData.TowerData != null)
                this.TowerInfo = CreateLocationNoteTowerData(location.GameData.TowerData);

            if (location.GameData.WonderData != null)
                this.WonderInfo = CreateLocationNoteWonderData(location.GameData.WonderData);

            if (location.GameData.MonsterData != null)
                this.MonsterInfo = CreateLocationNoteMonsterData(location.GameData.MonsterData);

            this.OccupantUserId = location.GameData.OccupantUserId;
            this.OccupantAllianceId = location.GameData.OccupantAllianceId;
            this.OccupationStartTime = location.GameData.OccupationStartTime;
        }

        public static LocationNote FromLocation(Location location)
        {
            var note = new LocationNote
            {
                Id = location.Id,
                Revision = location.GameData.Revision,
                MapPos = location.GameData.MapPos,
                Name = location.GameData.Name,
                OccupantUserId = location.GameData.OccupantUserId,
                OccupantAllianceId = location.GameData.OccupantAllianceId,
                OccupationStartTime = location.GameData.OccupationStartTime
            };

            // Checks run in this order and each one overwrites RawIcon, so a location with several
            // kinds gets the icon of the last one present: monster over wonder over tower over
            // mine.
            if (location.GameData.MineData != null)
            {
                note.MineInfo = CreateLocationNoteMineData(location.GameData.MineData);
                note.RawIcon = "loc_icon_" + location.GameData.MineData.TypeId;
            }

            if (location.GameData.TowerData != null)
            {
                note.TowerInfo = CreateLocationNoteTowerData(location.GameData.TowerData);
                note.RawIcon = "gm_t_0" + location.GameData.TowerData.Level;
            }

            if (location.GameData.WonderData != null)
            {
                note.WonderInfo = CreateLocationNoteWonderData(location.GameData.WonderData);
                note.RawIcon = "TDRu_wonder_ico";
            }

            if (location.GameData.MonsterData != null)
            {
                note.MonsterInfo = CreateLocationNoteMonsterData(location.GameData.MonsterData);
                note.RawIcon = "mst_" + location.GameData.MonsterData.MonsterSkinTypeId;
            }

            return note;
        }

        /// <summary>
        /// TimeOfDeath is not carried into the note.
        /// </summary>
        static LocationNoteMonsterData CreateLocationNoteMonsterData(LocationMonsterData locMonData)
        {
            return new LocationNoteMonsterData
            {
                CurrentHealthPoints = locMonData.CurrentHealthPoints,
                MonsterTypeId = locMonData.MonsterTypeId,
                MonsterSkinTypeId = locMonData.MonsterSkinTypeId,
                TimeFound = locMonData.TimeFound,
            };
        }

        /// <summary>
        /// Only the level and consumption start are copied.
        /// </summary>
        static LocationNoteTowerData CreateLocationNoteTowerData(LocationTowerData locTowerData)
        {
            return new LocationNoteTowerData
            {
                Level = locTowerData.Level,
                ConsumptionStartTime = locTowerData.ConsumptionStartTime,
            };
        }

        static LocationNoteWonderData CreateLocationNoteWonderData(LocationWonderData locWonderData)
        {
            return new LocationNoteWonderData
            {
                LastChangeOfOwnership = locWonderData.LastChangeOfOwnership, 
                SiegeStartTime = locWonderData.SiegeStartTime, 
                SiegeCloseTime = locWonderData.SiegeCloseTime, 
                SiegeState = locWonderData.SiegeState, 
                SiegeHistory = locWonderData.SiegeHistory, 
                Bonuses = locWonderData.Bonuses,
                IsBonusesApplied = locWonderData.IsBonusesApplied,
            };
        }

        /// <summary>
        /// LastCollectionTime is not copied, which is why the note overloads in
        /// LocationWrapperReadOnly only derive stop time, hourly rate and remaining resources.
        /// </summary>
        static LocationNoteMineData CreateLocationNoteMineData(LocationMineData locMineData)
        {
            return new LocationNoteMineData
            {
                TypeId = locMineData.TypeId,
                ResourceTotal = locMineData.ResourceTotal,
                MaxArtifactIssueCost = locMineData.MaxArtifactIssueCost,
                TimeFound = locMineData.TimeFound,
                TimeToLiveDays = locMineData.TimeToLiveDays,
                CollectedResourceLimit = locMineData.CollectedResourceLimit,
                CollectionTimeDelayHours = locMineData.CollectionTimeDelayHours,
                AttackersMinimalLevel = locMineData.AttackersMinimalLevel,
                AttackersMaximalLevel = locMineData.AttackersMaximalLevel
            };
        }
    }
}
