/*
 * Static definition of an achievement type, read from compact JSON keys. It holds the type's id
 * and kind, its localized name and description, and a list of level entries. Each entry pairs a
 * target Value with the troops, resources, points, currency and items it awards.
 */
namespace Assets.Model.Base.Gameplay.Achievements
{
    using System.Collections.Generic;

    using Assets.Model.Base.Common;
    using Assets.Model.Base.Common.Localization;
    using Assets.Model.Base.Gameplay.Common;

    using Json;

    public class AchievementType
    {
        [JsonAttribute("i")]
        public AchievementTypeId TypeId;

        [JsonAttribute("k")]
        public AchievementKindId KindId;

        [JsonAttribute("n")]
        public LocalizedText Name;

        [JsonAttribute("d")]
        public LocalizedText Description;

        [JsonAttribute("l")]
        public List<AchievementTypeLevelInfo> LevelInfos;
    }

    /// <summary>
    /// One level entry: Value is a double, so targets need not be whole numbers, and the remaining
    /// fields are the prizes for that level.
    /// </summary>
    public class AchievementTypeLevelInfo
    {
        [JsonAttribute("v")]
        public double Value;

        [JsonAttribute("t")]
        public Troops.Troops TroopsPrize;

        [JsonAttribute("r")]
        public Resources Resources;

        [JsonAttribute("e")]
        public int SkillPoints;

        [JsonAttribute("p")]
        public double GoldMoneyPrize;

        [JsonAttribute("c")]
        public int ConstructionBlockPrize;

        [JsonAttribute("b")]
        public Dictionary<int, int> BlackMarketItemsPrize;

        [JsonAttribute("z")]
        public int VipPoints;

        [JsonAttribute("x")]
        public int RobberyCounter;
    }
}
