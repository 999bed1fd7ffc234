/*
 * JSON-mapped static data for alliance achievements. For each type it holds its id, localized
 * texts, bonus values and per-level entries. Each level can carry its own texts, a gold flag and a
 * bonus block. Graphics data gives one background and a per-level list of icons with glow flags.
 */
namespace Assets.Model.Base.Gameplay.Achievements
{
    using System.Collections.Generic;

    using Assets.Model.Base.Common.Localization;
    using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
    using Assets.Model.Base.Gameplay.Troops;

    using Json;

    public class AllianceAchievementType : ILeveledTypeInfo<AllianceAchievementLevelInfo>
    {
        [JsonAttribute("i")]
        public AllianceAchievementTypeId TypeId;

        [JsonAttribute("n")]
        public LocalizedText TextName;

        [JsonAttribute("g")]
        public LocalizedText TextGoal;

        [JsonAttribute("p")]
        public LocalizedText TextProgress;

        [JsonAttribute("c")]
        public LocalizedText TextCompleted;

        [JsonAttribute("a")]
        public LocalizedText TextAllianceBonus;

        [JsonAttribute("u")]
        public LocalizedText TextUserBonus;

        [JsonAttribute("v")]
        public long Value;

        [JsonAttribute("ba")]
        public double BonusAllianceRatingK;

        [JsonAttribute("bs")]
        public int BonusUserSkillPoints;

        [JsonAttribute("bt")]
        public Troops BonusUserTroops;

        /// <summary>
        /// Nullable, so a missing artifact bonus can be told apart from any real type id.
        /// </summary>
        [JsonAttribute("br")]
        public int? BonusArtifactTypeId;

        /// <summary>
        /// A property rather than a field, because only a property can implement the member of
        /// ILeveledTypeInfo.
        /// </summary>
        [JsonAttribute("li")]
        public AllianceAchievementLevelInfo[] LevelInfos { get; set; }

        [JsonAttribute("ti")]
        public AllianceAchievementLevelInfo TypeInfo;

        [JsonAttribute("gi")]
        public AllianceAchievementGraphicsInfo GraphicsInfo;
    }

    public class AllianceAchievementLevelInfo
    {
        [JsonAttribute("v")]
        public long Value;

        [JsonAttribute("a")]
        public LocalizedText TextAllianceBonus;

        [JsonAttribute("u")]
        public LocalizedText TextUserBonus;

        [JsonAttribute("g")]
        public bool GoldLevel;

        /// <summary>
        /// Nullable, so an entry can have no OldLevel at all.
        /// </summary>
        [JsonAttribute("o")]
        public int? OldLevel;

        [JsonAttribute("b")]
        public AlianceAchievementBonusInfo BonusInfo;
    }

    /// <summary>
    /// Per-level bonus block: the same rating, skill point, troop and artifact fields as the
    /// type-level Bonus fields, plus further numeric bonuses.
    /// </summary>
    public class AlianceAchievementBonusInfo
    {
        [JsonAttribute("r")]
        public double BonusAllianceRatingK;

        [JsonAttribute("s")]
        public int BonusUserSkillPoints;

        [JsonAttribute("t")]
        public Troops BonusUserTroops;

        [JsonAttribute("a")]
        public int? BonusArtifactTypeId;

        [JsonAttribute("m")]
        public double AntigenBonus;

        [JsonAttribute("o")]
        public double AttackBonus;

        [JsonAttribute("d")]
        public double DefenseBonus;

        [JsonAttribute("f")]
        public double InfluencePoints;

        [JsonAttribute(".i")]
        public double IntelligenceBonus;
    }

    /// <summary>
    /// Art for one achievement: a background and a per-level list of icons, each with a glow flag.
    /// </summary>
    public class AllianceAchievementGraphicsInfo
    {
        [JsonAttribute("b")]
        public string Background;

        [JsonAttribute("l")]
        public List<AllianceAchievementGraphicsLevelInfo> LevelInfo;
    }

    public class AllianceAchievementGraphicsLevelInfo
    {
        [JsonAttribute("i")]
        public string Icon;

        [JsonAttribute("h")]
        public bool Glow;
    }
}
