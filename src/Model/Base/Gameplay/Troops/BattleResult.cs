/*
 * Serializable battle report data. BattleResult records the time and the attacked sector, the
 * attacker and defender ids and alliances, and the outcome. It also holds troop counts before and
 * after the battle for several sides, points and experience earned, and optional robbery,
 * intelligence, raid and monster attack results. Hero status covers broken items and durability
 * lost per item. The nested HeroBattleInfo and LocationReportInfo, and the separate
 * BattleSupporter, hold per-hero, per-location and per-supporter details. Each field maps to a
 * short JSON key. Keys such as "sd" and ".p" appear in more than one class, and each names a field
 * only within the class that declares it.
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Units;
using Json;

namespace Assets.Model.Base.Gameplay.Troops
{
    public class BattleResult
    {
        /// <summary>
        /// One entry per hero in HeroBattleInfos, keyed by the owning user's id. Troop and squad
        /// totals are nullable longs, unlike the required level, skin and death flag.
        /// </summary>
        public class HeroBattleInfo
        {
            [Json(name:"i")]
            public long UserId;

            [Json(name:"hl")]
            public int HeroLevel;

            [Json(name:"sk")]
            public int HeroSkinTypeId;

            [Json(name:"d")]
            public bool IsDeath;

            [Json(name:"ti")]
            public long? TroopsInitialCount;

            [Json(name:"tl")]
            public long? TroopsLossesCount;

            [Json(name:"sa")]
            public long? TotalHeroSquadsAttack;

            [Json(name:"sd")]
            public long? TotalHeroSquadsDefense;
        }

        /// <summary>
        /// Used by MineInfo to describe a map location by its position, name and type id.
        /// </summary>
        public class LocationReportInfo
        {
            [Json(name:".p")]
            public MapPos Pos;

            [Json(name:".n")]
            public string Name;

            [Json(name:".ti")]
            public int TypeId;
            
            /// <summary>
            /// Builds an icon name from the type id, so TypeId 3 gives "loc_icon_3".
            /// </summary>
            public string Icon
            {
                get { return "loc_icon_" + TypeId; }
            }
        }

        [Json(name: "t")] public DateTime Time;

        //
        // Sector
        //
        [Json(name: "s")] public long SectorUserId;
        [Json(name: "h")] public MapObjectTypeId SectorTypeId;

        //
        // Troops
        //
        [Json(name: "a")] public long AttackerUserId;
        [Json(name: "d")] public long DefenderUserId;
        /// <summary>
        /// A plain list of ids, unlike Supporters, which also carries each supporter's troops and
        /// rank.
        /// </summary>
        [Json(name: "sd")] public List<long> SupportDefenderIds;

        [Json(name: "m")] public long? AttackerAllianceId;
        [Json(name: "q")] public AllianceMemberRankId? AttackerUserAllianceRankId;
        [Json(name: "z")] public long? DefenderAllianceId;

        [Json(name: "o")] public TroopsOrderId AttackerTroopsOrder;

        //
        // Battle Results
        //
        [Json(name: "w")] public bool AttackerWon;

        /// <summary>Был под защитой, когда атаку запустили</summary>
        [Json(name: ".s")] public bool SectorUnderProtection;

        /// <summary>Был под защитой от шпионов, когда атаку запустили</summary>
        [Json(name: ".p")] public bool SectorUnderSpyProtection;

        [Json(name: "r")] public long RefUserId;

        [Json(name: "i")] public Troops TroopsInitial;
        /// <summary>Все потери в бою, которые хоть как-то засчитываются (если здесь 0, то проигравший ничего не терял в бою)</summary>
        [Json(name: "l")] public Troops TroopsLosses;
        [Json(name: "e")] public long Experience;
        
        [Json(name: "pv")] public long PvPPoints;
        [Json(name: "pr")] public long Percentage;
        [Json(name: ".pq")] public long PvPPointsByTroopsCount;

        [Json(name: "tl")] public long OpponentLossesPowerPoints;

        [Json(name: "f")] public Troops FriendlyTroopsInitial;
        [Json(name: "y")] public Troops FriendlyTroopsLosses;

        [Json(name: "n")] public Troops OpponentTroopsInitial;
        [Json(name: "p")] public Troops OpponentTroopsLosses;

        [Json(name: "b")] public RobberyResult RobberyResult;
        [Json(name: "g")] public IntelligenceResult IntelligenceResult;
        [Json(name: "c")] public RaidResult RaidResult;
        [Json(name: "x")] public double? AntigenGained;

        // Experiments
        [Json(name: ".v")]
        public Dictionary<int, long> QuestBonusByPrototypeId;

        [Json(name: ".t")] 
        public bool? IsTowerBattle;
        
        [Json(name: ".w")] 
        public bool? IsWonderBattle;

        [Json(name: ".d")] 
        public bool? TowerLevelDonwgraded;

        /// <summary>
        /// Уровень башни/чуда (начальный, без учета, что мог уменьшиться из-за этого боя)
        /// </summary>
        [Json(name: ".l")]
        public int? TowerLevel;

        [Json(name: ".b")]
        public bool? IsShadow;

        [Json(name: ".m")] public LocationReportInfo MineInfo;
        

        [Json(name: "j")] public List<BattleSupporter> Supporters;

        [Json(name: ".ma")]
        public MonsterAttackResult MonsterAttackResult;


        // Hero status
        [Json(name: ".h")] public List<HeroBattleInfo> HeroBattleInfos;

        [Json(name: ".he")] public long HeroExperience;
        
        [Json(name: ".bi")] public List<HeroItemKindId> BrokenItems;

        // Hero squad status
        [Json(name: ".hsi")] public Troops HeroSquadTroopsInitial;
        [Json(name: ".hsl")] public Troops HeroSquadTroopsLosses;

        // Lost item durability
        [Json(name: ".dl")]
        public Dictionary<long, int> LostDurabilityByItemObjectId;
    }

    /// <summary>
    /// One entry in Supporters: the supporting user's id, their initial and lost troops, and an
    /// optional alliance rank.
    /// </summary>
    public class BattleSupporter
    {
        [Json(name: "i")]
        public long UserId;
        [Json(name: "t")]
        public Troops TroopsInitial;
        [Json(name: "l")]
        public Troops TroopsLosses;
        [Json(name: "r")]
        public AllianceMemberRankId? AllianceRankId;
    }
}
