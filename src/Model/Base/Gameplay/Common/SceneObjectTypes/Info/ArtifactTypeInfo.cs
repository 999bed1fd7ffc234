/*
 * Describes one artifact type read from JSON under short keys: its kind, level, rareness, issue
 * cost, the type ids or group it affects, optional bonuses, whether it can be issued in raids or
 * battles, and its selling price. Most bonuses are nullable doubles, so an artifact can leave a
 * bonus unset instead of carrying zero. The mining bonus and the selling price are Resources
 * values instead.
 */
using Json;

namespace Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info
{
    public class ArtifactTypeInfo
    {
        [JsonAttribute("k")]
        public ArtifactKindId KindId;

        [JsonAttribute("l")]
        public long Level;

        [JsonAttribute("r")]
        public ArtifactRareness Rareness;

        /// <summary>
        /// Nullable, so the active period can be left unset. As a double it may hold fractional
        /// days.
        /// </summary>
        [JsonAttribute("d")]
        public double? ActiveDays;

        [JsonAttribute("c")]
        public long IssueCost;

        /// <summary>
        /// Plain int ids, so nothing here checks that they name existing types.
        /// </summary>
        [JsonAttribute("at")]
        public int[] AffectedTypes;

        [JsonAttribute("ag")]
        public AffectedGroupId AffectedGroupId;

        [JsonAttribute("ab")]
        public double? AttackBonus;

        [JsonAttribute("db")]
        public double? DefenseBonus;

        [JsonAttribute("rb")]
        public double? IntelligenceBonus;

        [JsonAttribute("mv")]
        public double? MovementSpeedBonus;

        [JsonAttribute("cb")]
        public double? ConstructionSpeedBonus;

        [JsonAttribute("pp")]
        public double? PriceBonus;

        [JsonAttribute("cc")]
        public double? CarryingCapacityBonus;

        [JsonAttribute("tb")]
        public double? TechResearchSpeedBonus;

        [JsonAttribute("sb")]
        public double? SectorDefenseBonus;

        [JsonAttribute("ib")]
        public double? SectorIntelligenceDefenseBonus;

        [JsonAttribute("xb")]
        public Resources ResourcesMiningBonus;

        [JsonAttribute("yb")]
        public double? ResourcesConsumptionBonus;

        [JsonAttribute("x")]
        public bool IssueInRaids;

        [JsonAttribute("b")]
        public bool IssueInBattles;

        [JsonAttribute("p")]
        public Resources SellingPrice;
    }
}
