/*
 * Holds one quest reward bundle read from short JSON keys and derives new bundles from it without
 * changing the source. Merge adds another bundle's positive rewards to a clone. ScaleMinMax maps a
 * user's collected count onto a single bonus value, and ScaleByCount writes that value into every
 * reward that is set. GetMaxBonusValue supplies the upper end of the ScaleMinMax range from the
 * first positive reward it finds in a fixed order. Merge, ScaleMinMax and ScaleByCount all start
 * from Clone, so fields Clone leaves out also drop out of merged and scaled results, and
 * GetEarnedTrophiesStr renders the bundle as a localized comma-separated summary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Technologies;
using Assets.Model.Base.Gameplay.Troops;
using Json;

namespace Assets.Model.Base.Gameplay.Quests.Data {
    public class QuestBonuses {
        [JsonAttribute("i")] public int BonusesId;
        [JsonAttribute(".m")] public double StrategicUnitsMultiplier = 1.0;
        [JsonAttribute(".s")] public bool SkipGlobalMultiplier;
        [JsonAttribute("r")] public Resources Resources;
        [JsonAttribute("d")] public List<DrawingPart> DrawingParts;
        [JsonAttribute("t")] public Troops.Troops Troops;
        [JsonAttribute("e")] public long Experience;
        [JsonAttribute("s")] public int SkillPoints;
        [JsonAttribute("v")] public int VipPoints;
        [JsonAttribute("a")] public List<int> ArtifactTypes;
        [JsonAttribute("k")] public List<int> SectorSkinTypes;
        [JsonAttribute("w")] public int ConstructionWorkers;
        [JsonAttribute("nb")] public List<NonItemBonus> NonItemBonuses;
        [JsonAttribute(".b")] public List<ItemObject> Items;
        /// <summary>
        /// MinUserCollectedCount and MaxUserCollectedCount bound the collected-count range
        /// ScaleMinMax interpolates over; below the minimum the bundle falls to FloorBonusValue,
        /// and at or above the maximum it is returned unscaled.
        /// </summary>
        [JsonAttribute("un")] public int MinUserCollectedCount;
        [JsonAttribute("ux")] public int MaxUserCollectedCount;
        /// <summary>
        /// FloorBonusValue is both the value used below the range and a lower clamp on the
        /// interpolated value.
        /// </summary>
        [JsonAttribute("bz")] public int FloorBonusValue;
        [JsonAttribute("bn")] public int MinBonusValue;
        /// <summary>
        /// BonusValueStep rounds the interpolated value down to a multiple of itself; zero or a
        /// negative value disables the rounding.
        /// </summary>
        [JsonAttribute("bs")] public int BonusValueStep;
        [JsonAttribute("z")] public int? BonusMiniGameCoin;
        [JsonAttribute("m")] public bool MoveTroopsBonusToBunker;
        /// <summary>
        /// HeroExperience is read only by GetEarnedTrophiesStr; IsEmpty, Merge and ScaleByCount
        /// ignore it.
        /// </summary>
        [JsonAttribute(".he")] public int HeroExperience;

        /// <summary>
        /// Maps a grade id to an array of per-material counts; GetEarnedTrophiesStr sums each array
        /// into one entry per grade.
        /// </summary>
        [JsonAttribute(".mc")] public Dictionary<int, int[]> MaterialsCountByGradeAndType;
        [JsonAttribute(".wg")] public QuestBonusesWeights Weights;

        /// <summary>
        /// Builds the result on a clone of this bundle and adds the argument into it; a null
        /// argument yields just the clone.
        /// </summary>
        public QuestBonuses Merge(QuestBonuses bonuses) {
            QuestBonuses resultBonuses = Clone();
            if (bonuses == null) return resultBonuses;

            // Lists are appended, so artifact types or drawing parts present in both bundles
            // appear twice in the result.
            if (bonuses.ArtifactTypes != null && bonuses.ArtifactTypes.Count > 0) {
                if (resultBonuses.ArtifactTypes == null) resultBonuses.ArtifactTypes = new List<int>();
                resultBonuses.ArtifactTypes.AddRange(bonuses.ArtifactTypes);
            }
            if (bonuses.DrawingParts != null && bonuses.DrawingParts.Count > 0) {
                if (resultBonuses.DrawingParts == null) resultBonuses.DrawingParts = new List<DrawingPart>();
                resultBonuses.DrawingParts.AddRange(bonuses.DrawingParts);
            }
            // Numeric rewards are added only when the argument's value is positive;
            // ConstructionWorkers is not merged, so the result keeps this bundle's count.
            if (bonuses.Experience > 0) resultBonuses.Experience += bonuses.Experience;
            // A resource set that reports IsNegative is skipped entirely rather than subtracted.
            if (bonuses.Resources != null && !bonuses.Resources.IsNegative()) {
                if (resultBonuses.Resources == null) resultBonuses.Resources = new Resources();
                resultBonuses.Resources.Add(bonuses.Resources);
            }
            if (bonuses.SkillPoints > 0) resultBonuses.SkillPoints += bonuses.SkillPoints;
            if (bonuses.VipPoints > 0) resultBonuses.VipPoints += bonuses.VipPoints;
            if (bonuses.Troops != null) {
                if (resultBonuses.Troops == null) resultBonuses.Troops = new Troops.Troops();
                resultBonuses.Troops.AddTroops(bonuses.Troops);
            }
            // Items are appended one by one through ItemObject.Clone, without combining entries
            // that share an Id.
            if (bonuses.Items != null) {
                if (resultBonuses.Items == null) resultBonuses.Items = new List<ItemObject>();
                foreach (var i in bonuses.Items) {
                    resultBonuses.Items.Add(i.Clone());
                }
            }
            // Clone leaves the bunker flag false, so it is set here: true only when both bundles
            // ask for it.
            resultBonuses.MoveTroopsBonusToBunker = MoveTroopsBonusToBunker && bonuses.MoveTroopsBonusToBunker;
            return resultBonuses;
        }

        /// <summary>
        /// Resources count as empty when their Capacity is below 1 or they report IsNegative;
        /// BonusMiniGameCoin, HeroExperience and MaterialsCountByGradeAndType are not consulted, so
        /// a bundle holding only those reads as empty.
        /// </summary>
        public bool IsEmpty() {
            return (ArtifactTypes == null || ArtifactTypes.Count == 0)
                && (DrawingParts == null || DrawingParts.Count == 0)
                && (Troops == null || Troops.Capacity() == 0)
                && (Resources == null || Resources.Capacity() < 1 || Resources.IsNegative())
                && SkillPoints == 0 && Experience == 0 && VipPoints == 0 && ConstructionWorkers == 0
                && (Items == null || Items.Count == 0)
                && (NonItemBonuses == null || NonItemBonuses.Count == 0);
        }

        // Вариация от userCollectedCount: MinBonusValue при MinUserCollectedCount, MaxBonusValue при MaxUserCollectedCount
        public QuestBonuses ScaleMinMax(long userCollectedCount) {
            // Below the range the whole bundle collapses to FloorBonusValue through ScaleByCount.
            if (userCollectedCount < MinUserCollectedCount) return ScaleByCount(FloorBonusValue);
            var resultBonuses = Clone();
            if (userCollectedCount >= MaxUserCollectedCount) return resultBonuses; // Задумывался как дополнительный лимит

            // Worked example: MinUserCollectedCount 10, MaxUserCollectedCount 110, MinBonusValue
            // 50 and GoldMoney 250 give a step of (250 - 50) / (110 - 10) = 2.0, and a count of 60
            // yields (60 - 10) * 2.0 + 50 = 150.
            double maxBonusValue = resultBonuses.GetMaxBonusValue();
            // The two guards above leave Min <= count < Max here, so the divisor is always
            // positive; the numerator is a double, so the division keeps fractions.
            double bonusStep = (maxBonusValue - resultBonuses.MinBonusValue) / (resultBonuses.MaxUserCollectedCount - resultBonuses.MinUserCollectedCount);
            // The cast truncates toward zero, so 150.9 becomes 150.
            int curBonusValue = (int) ((userCollectedCount - resultBonuses.MinUserCollectedCount) * bonusStep + resultBonuses.MinBonusValue);

            // Integer division rounds down to a step multiple: with BonusValueStep 40, 150 becomes
            // 120.
            if (BonusValueStep > 0) curBonusValue = curBonusValue / BonusValueStep * BonusValueStep;
            // The floor is applied after rounding, so a floor of 130 would lift 120 back to 130.
            if (curBonusValue < resultBonuses.FloorBonusValue) curBonusValue = resultBonuses.FloorBonusValue;

            // ScaleByCount clones this instance again; the clone above only served to read the
            // limits.
            resultBonuses = ScaleByCount(curBonusValue);
            return resultBonuses;
        }

        /// <summary>
        /// Replaces rather than multiplies: every reward that is positive or non-empty is set to
        /// count, lists are cut to their first count entries, and absent rewards stay absent. For
        /// count 3, GoldMoney 500 and Experience 0 give GoldMoney 3 and Experience 0.
        /// </summary>
        public QuestBonuses ScaleByCount(int count) {
            var scaledBonuses = Clone();
            // A negative resource set is left as cloned.
            if (scaledBonuses.Resources != null && !scaledBonuses.Resources.IsNegative()) {
                if (scaledBonuses.Resources.GoldMoney > 0) scaledBonuses.Resources.GoldMoney = count;
                if (scaledBonuses.Resources.Uranium > 0) scaledBonuses.Resources.Uranium = count;
                if (scaledBonuses.Resources.Titanite > 0) scaledBonuses.Resources.Titanite = count;
                if (scaledBonuses.Resources.Money > 0) scaledBonuses.Resources.Money = count;
                if (scaledBonuses.Resources.Biochips > 0) scaledBonuses.Resources.Biochips = count;
                if (scaledBonuses.Resources.BlackCrystals > 0) scaledBonuses.Resources.BlackCrystals = count;
            }
            if (scaledBonuses.DrawingParts != null && scaledBonuses.DrawingParts.Count > 0) {
                scaledBonuses.DrawingParts = scaledBonuses.DrawingParts.Take(count).ToList();
            }
            if (scaledBonuses.Troops != null && scaledBonuses.Troops.Capacity() > 0) {
                // Keys are copied into a list before values are assigned, so the loop does not
                // enumerate the collection it writes to.
                foreach (var key in scaledBonuses.Troops.CountByType.Keys.ToList()) {
                    scaledBonuses.Troops.CountByType[key] = count;
                }
            }
            if (scaledBonuses.Experience > 0) scaledBonuses.Experience = count;
            if (scaledBonuses.SkillPoints > 0) scaledBonuses.SkillPoints = count;
            if (scaledBonuses.VipPoints > 0) scaledBonuses.VipPoints = count;
            if (scaledBonuses.ConstructionWorkers > 0) scaledBonuses.ConstructionWorkers = count;
            if (scaledBonuses.ArtifactTypes != null && scaledBonuses.ArtifactTypes.Count > 0) {
                scaledBonuses.ArtifactTypes = scaledBonuses.ArtifactTypes.Take(count).ToList();
            }
            // The test reads this instance's items, and the rebuilt items keep only Id and the new
            // Count; count 0 removes the items list altogether.
            if (this.Items != null && this.Items.Sum(x => x.Count) > 0) {
                if (count == 0) scaledBonuses.Items = null;
                else scaledBonuses.Items = this.Items.Select(x => new ItemObject { Id = x.Id, Count = count }).ToList();
            }
            return scaledBonuses;
        }

        /// <summary>
        /// Returns the first positive reward in this order: gold, uranium, titanite, money,
        /// biochips, black crystals, then drawing part count, troop capacity, experience, skill
        /// points, VIP points, workers, artifact count and summed item counts. A bundle with
        /// Uranium 300 and Experience 1000 yields 300. Convert.ToInt32 throws OverflowException for
        /// values outside the int range.
        /// </summary>
        public int GetMaxBonusValue() {
            // Терпеть ненавижу это :c Работаем с разными свойствами, но они по смыслу абсолютно одинаковые          
            if (Resources != null && !Resources.IsNegative()) {
                if (Resources.GoldMoney > 0) return Convert.ToInt32(Resources.GoldMoney);
                if (Resources.Uranium > 0) return Convert.ToInt32(Resources.Uranium);
                if (Resources.Titanite > 0) return Convert.ToInt32(Resources.Titanite);
                if (Resources.Money > 0) return Convert.ToInt32(Resources.Money);
                if (Resources.Biochips > 0) return Convert.ToInt32(Resources.Biochips);
                if (Resources.BlackCrystals > 0) return Convert.ToInt32(Resources.BlackCrystals);
            }
            if (DrawingParts != null && DrawingParts.Count > 0) {
                return DrawingParts.Count;
            }
            if (Troops != null && Troops.Capacity() > 0) {
                return Convert.ToInt32(Troops.Capacity());
            }
            if (Experience > 0) {
                return Convert.ToInt32(Experience);
            }
            if (SkillPoints > 0) {
                return Convert.ToInt32(SkillPoints);
            }
            if (VipPoints > 0) {
                return VipPoints;
            }
            if (ConstructionWorkers > 0) {
                return ConstructionWorkers;
            }
            if (ArtifactTypes != null && ArtifactTypes.Count > 0) {
                return ArtifactTypes.Count;
            }
            if (this.Items != null) {
                int count = this.Items.Sum(x => x.Count);
                if (count > 0) return count;
            }
            // With no positive reward at all, MinUserCollectedCount is returned as the maximum.
            return MinUserCollectedCount;
        }

        /// <summary>
        /// Deep-copies lists, resources, troops and items, but copies only the fields listed here;
        /// the multiplier, non-item bonuses, mini-game coin, bunker flag, hero
        /// experience and materials take their defaults in the clone.
        /// </summary>
        public QuestBonuses Clone() {
            var clone = new QuestBonuses {
                BonusesId = BonusesId,
                Resources = Resources == null ? null : Resources.Clone(),
                DrawingParts = DrawingParts == null ? null : new List<DrawingPart>(DrawingParts),
                Troops = Troops == null ? null : new Troops.Troops(Troops),
                Experience = Experience,
                SkillPoints = SkillPoints,
                ConstructionWorkers = ConstructionWorkers,
                ArtifactTypes = ArtifactTypes == null ? null : new List<int>(ArtifactTypes),
                Items = this.Items == null ? null : this.Items.Select(i => i.Clone()).ToList(),
                VipPoints = VipPoints,
                MinUserCollectedCount = MinUserCollectedCount,
                MaxUserCollectedCount = MaxUserCollectedCount,
                FloorBonusValue = FloorBonusValue,
                MinBonusValue = MinBonusValue,
                BonusValueStep = BonusValueStep
            };
            return clone;
        }

        /// <summary>
        /// Each entry is written as name(count) followed by a comma and a space, and the trailing
        /// separator is cut at the end.
        /// </summary>
        public string GetEarnedTrophiesStr() {
            // Ручной str не очень красиво выглядит, ну да ладно...
            var sb = new StringBuilder();
            if (Resources != null && !Resources.IsNegative()) {
                sb.Append(Resources.ToFormatStr("{0}({1}), "));
            }
            if (Experience > 0) sb.AppendFormat("{0}({1}), ", Localizer.Instance.Localize("forms-common_experience"), Experience);
            if (HeroExperience > 0) sb.AppendFormat("{0}({1}), ", Localizer.Instance.Localize("popups-hero_enrgExpBoost_heroExperience"), HeroExperience);
            if (Items != null) {
                // Items are grouped by type: a type carrying Resources with a total of exactly 1
                // is shown as its resource amounts, any other type with graphics info by its name
                // and total, and types with neither are left out.
                var itemTypeToCount = ItemsHelper.GetItemTypeToCountMapping(this);
                foreach (var kv in itemTypeToCount) {
                    if (kv.Key.Resources != null && kv.Value == 1) sb.Append(kv.Key.Resources.ToFormatStr("{0}({1}), "));
                    else if (kv.Key.GraphicsInfo != null) sb.AppendFormat("{0}({1}), ", kv.Key.GraphicsInfo.Name, kv.Value);
                }
            }
            if (MaterialsCountByGradeAndType != null) {
                foreach (var gradeAndCounts in MaterialsCountByGradeAndType) {
                    int gradeId = gradeAndCounts.Key;
                    // The material type is looked up in static hero data by the grade key.
                    CraftMaterialType type = StaticData.Current.HeroData.GetCraftMaterialType(gradeId);
                    int[] materialCounts = gradeAndCounts.Value;
                    int count = 0;
                    foreach (var materialCount in materialCounts) {
                        count += materialCount;
                    }
                    sb.AppendFormat("{0}({1}), ", type.Name.Value, count);
                }
            }
            string str = sb.ToString();
            // Cuts from the last separator onward: "A(5), B(2), " becomes "A(5), B(2)"; an empty
            // builder gives an empty string because LastIndexOf returns -1.
            int lastIndexOf = str.LastIndexOf(", ", StringComparison.Ordinal);
            if (lastIndexOf >= 0) str = str.Remove(lastIndexOf);
            return str;
        }
    }
}
