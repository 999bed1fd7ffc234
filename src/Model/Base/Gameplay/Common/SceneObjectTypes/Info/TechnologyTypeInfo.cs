/*
 * Plain data for technology entries, read and written through the Json attributes, whose short
 * strings are the serialized keys. A TechnologyTypeInfo carries localized texts and a LevelInfos
 * array of TechnologyLevelInfo. Each level holds troop bonuses keyed by troops type id, optional
 * caravan values and optional limit bonuses.
 */
using System.Collections.Generic;
using Assets.Model.Base.Common.Localization;
using Json;

namespace Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info
{
    /// <summary>Данные об объекте-технологии.</summary>
    [System.Serializable]
    public class TechnologyTypeInfo : ILeveledTypeInfo<TechnologyLevelInfo>
    {
        [JsonAttribute("de")]
        public LocalizedText BonusDescription;

        /// <summary>
        /// Per-level data through ILeveledTypeInfo, the same contract TroopsTypeInfo uses for its
        /// levels.
        /// </summary>
        [JsonAttribute("lc")]
        public TechnologyLevelInfo[] LevelInfos { get; set; }

        [JsonAttribute("ud")]
        public LocalizedText UpgradeDescription;
        [JsonAttribute("b")]
        public bool? IsBlockedForeTrade;
    }

    /// <summary>Данные об объекте-технологии.</summary>
    [System.Serializable]
    public class TechnologyLevelInfo
    {
        /// <summary>
        /// Each map goes from a troops type id to an integer bonus for that type, so only the
        /// listed types carry a bonus in that map.
        /// </summary>
        [JsonAttribute("b")]
        public Dictionary<int/*TroopsTypeId*/, int/*Bonus*/> TroopsBonus;
        [JsonAttribute("ab")]
        public Dictionary<int/*TroopsTypeId*/, int/*Bonus*/> TroopsAttackBonus;
        [JsonAttribute("db")]
        public Dictionary<int/*TroopsTypeId*/, int/*Bonus*/> TroopsDefBonus;

        [JsonAttribute(".rb")]
        public Dictionary<int/*TroopsTypeId*/, int/*Bonus*/> TroopsReconBonus;
        /// <summary>
        /// Nullable, so a null here is a value distinct from zero; the same holds for caravan
        /// capacity and speed.
        /// </summary>
        [JsonAttribute("f")]
        public int? CaravanQuantity;

        /// <summary>Количество процентов грузоподъемности от базовой.</summary>
        [JsonAttribute("g")]
        public int? CaravanCapacityPercent;
        /// <summary>Количество юнитов (абсолютное, с модификатором ускорения и т.д.), прирост к скорости караванов.</summary>
        [JsonAttribute("h")]
        public int? CaravanSpeed;

        /// <summary>
        /// Both limit bonuses are reference types and can be null on a level.
        /// </summary>
        [JsonAttribute("u")]
        public MovingUnitCount UnitCountLimitBonus;
        [JsonAttribute("a")]
        public ArmySize ArmySizeLimitBonus;
    }

    public class MovingUnitCount
    {
        [JsonAttribute("a")]
        public int AttackCount;
        [JsonAttribute("c")]
        public int CaravansCount;
        [JsonAttribute("r")]
        public int ReconCount;
    }

    public class ArmySize
    {
        [JsonAttribute("s")]
        public int SingleLimit;
        [JsonAttribute("c")]
        public int CooperativeMineLimit;
        [JsonAttribute("e")]
        public int[] EmitterLimits;
    }
}
