/*
 * Holds the values for one level of a building type, read from JSON. BuildingTypeInfo keeps one
 * instance per level in LevelInfos, and GetLevelInfo reads that array 1-based, so level 1 is
 * element 0. Most numeric fields are nullable, so a level can leave them unset.
 * ConsumptionBonusPercent and RobberyCountBonus are plain values and read as 0 when never
 * assigned.
 */
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.EntityEffects.Data;
using Json;
using Assets.Model.Base.Gameplay.Troops;

namespace Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info
{
    public class BuildingLevelInfo
    {
        [JsonAttribute("r")]
        public Resources Resources;

        [JsonAttribute("p")]
        public Resources ProtectedResources;

        [JsonAttribute("s")]
        public Resources StorageLimit;

        [JsonAttribute("l")]
        public Resources LocalStorageLimit;

        [JsonAttribute("a")]
        public Resources MiningAcceleration;

        [JsonAttribute("k")]
        public double ConsumptionBonusPercent;

        /// <summary>
        /// A reference type that may be null, so check it before a lookup; both keys and values are
        /// ints.
        /// </summary>
        [JsonAttribute("b")]
        public Dictionary<int, int> TroopsAcceleration;

        [JsonAttribute("c")]
        public int? BuildingAcceleration;

        [JsonAttribute("d")]
        public int? ResearchAcceleration;

        [JsonAttribute("e")]
        public int? NumberOfAllies;

        [JsonAttribute("f")]
        public int? CaravanQuantity;

        [JsonAttribute("g")]
        public int? CaravanCapacityPercent;

        [JsonAttribute("h")]
        public int? CaravanSpeed;

        [JsonAttribute("rr")]
        public int? MineRadarRadius;

        [JsonAttribute("w")]
        public int? TroopsTypeId;

        // values for defensible for administrative  buildings
        [JsonAttribute("x")]
        public int? DefenceBonusPoints;

        [JsonAttribute("y")]
        public int? DefenceIntelligencePoints;

        [JsonAttribute("z")]
        public int? CyborgsPerDay;

        [JsonAttribute("t")]
        public long? RepairSeconds;

        /// <summary>
        /// Gem craft limit for shift operations
        /// </summary>
        [JsonAttribute("i")]
        public int? GemCraftLevelLimit;

        [JsonAttribute("u")]
        public double? FreeLossesResurrectionPercent;

        [JsonAttribute("m")]
        public int RobberyCountBonus;

        /// <summary>
        /// Values are hours as doubles, so fractional hours are allowed.
        /// </summary>
        [JsonAttribute("j")]
        public Dictionary<int, double> TroopsQueueHoursLimit;

        /// <summary>
        /// The leading dot is part of the JSON key, so ".ll" is a separate key from a plain "l" and
        /// does not clash with LocalStorageLimit.
        /// </summary>
        [JsonAttribute(".ll")]
        public int? OccupiedLocationsLimit;

        [JsonAttribute(".ef")]
        public List<TroopsGroupId> TroopsAutoHideGroups;

        [JsonAttribute(".ei")]
        public int? ExtraInfestationsToAdd;

        [JsonAttribute(".ct")]
        public int? CyborgsTotalLimit;

        /// <summary>
        /// May be null like the other lists; the effect entries are EntityStatEffect values from
        /// the effects data namespace.
        /// </summary>
        [JsonAttribute(".s")]
        public List<EntityStatEffect> StatEffects;
    }
}
