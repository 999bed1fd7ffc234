/*
 * Describes an item in two layers: ItemTypeInfo holds one ItemGradeInfo per grade, and each grade
 * holds one ItemLevelInfo per level. Both layers implement ILeveledTypeInfo, so GetLevelInfo works
 * at each step and returns null for an out-of-range 1-based index. Check the grade result before
 * asking it for a level.
 */
using System;
using System.Collections.Generic;
using Json;

namespace Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info
{
    [Serializable]
    public class ItemTypeInfo : ILeveledTypeInfo<ItemGradeInfo>
    {
        [JsonAttribute(".gi")]
        public ItemGradeInfo[] LevelInfos { get; set; }
    }

    [Serializable]
    public class ItemGradeInfo : ILeveledTypeInfo<ItemLevelInfo>
    {
        [JsonAttribute(".li")]
        public ItemLevelInfo[] LevelInfos { get; set; }
    }

    [Serializable]
    public class ItemLevelInfo
    {
        [JsonAttribute("b")]
        public Dictionary<int, int> TroopsBonus;

        [JsonAttribute("f")]
        public int? CaravanQuantity;

        [JsonAttribute("g")]
        public int? CaravanCapacityPercent;

        [JsonAttribute("h")]
        public int? CaravanSpeed;

        /// <summary>
        /// Bonuses to limits are stored as MovingUnitCount and ArmySize values rather than plain
        /// numbers.
        /// </summary>
        [JsonAttribute("u")]
        public MovingUnitCount UnitCountLimitBonus;

        [JsonAttribute("a")]
        public ArmySize ArmySizeLimitBonus;
    }
}
