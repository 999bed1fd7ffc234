/*
 * Describes what a purchasable type costs and requires at each level, read from JSON. Each level
 * has a price, build and destroy times, and the user level, objects, items and troops it requires.
 * The type as a whole also has required objects, a shop limit and flags. The accessor methods
 * index LevelInfos in different ways, so each caller must pass the level in the form that method
 * expects.
 */
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Troops;
using Json;

namespace Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info
{
    public class SaleableTypeInfo : ILeveledTypeInfo<SaleableLevelInfo>
    {
        [JsonAttribute("lc")]
        public SaleableLevelInfo[] LevelInfos { get; set; }

        /// <summary>
        /// 0 when LevelInfos is null, which makes GetRequiredObjectses return null for any
        /// non-negative level.
        /// </summary>
        public int LevelsCount
        {
            get
            {
                return LevelInfos != null ? LevelInfos.Length : 0;
            }
        }

        [JsonAttribute("ro")]
        public RequiredObject[] RequiredObjects;

        /// <summary>
        /// Takes a 0-based index, unlike the other accessors. With three levels, indexes 0–2 read
        /// LevelInfos and 3 or more return null. The type-wide RequiredObjects is used as a
        /// fallback only at index 0 when that level lists none; at other indexes a missing list
        /// stays null.
        /// </summary>
        public RequiredObject[] GetRequiredObjectses(int level = 0)
        {
            if (level >= LevelsCount)
            {
                return null;
            }

            return LevelInfos[level].RequiredObjects ?? (level == 0 ? RequiredObjects : null);
        }

        public Dictionary<int, int> GetRequiredItems(int level)
        {
            // Level is 1-based; a level outside 1..LevelsCount returns null.
            return level < 1 || level > LevelsCount ? null : LevelInfos[level - 1].RequiredItemsCountByTypeId;
        }

        [JsonAttribute("m")]
        public bool RequiresAllExistingMaxLevel;

        [JsonAttribute(".s")]
        public bool HideInShop;

        /// <summary>
        /// Starts at int.MaxValue, so an instance that is never assigned a limit imposes none in
        /// practice.
        /// </summary>
        [JsonAttribute("l")]
        public int Limit = int.MaxValue;

        /// <summary>
        /// 1-based with no range check, so level 0 or a level above LevelsCount throws from the
        /// array index.
        /// </summary>
        public Troops.Troops RequiredTroops(int level)
        {
            return LevelInfos[level - 1].RequiredTroops;
        }

        /// <summary>
        /// 1-based and defaults to level 1, with no range check on level. The stored count is
        /// returned only when it is positive, so a null dictionary, a missing item type, or a
        /// stored count of 0 or less all give 0.
        /// </summary>
        public int GetRequiredItemsCountByTypeId(ItemTypeId itemType, int level = 1)
        {
            var levelInfo = LevelInfos[level - 1];

            if (levelInfo.RequiredItemsCountByTypeId != null && levelInfo.RequiredItemsCountByTypeId.ContainsKey((int)itemType) && levelInfo.RequiredItemsCountByTypeId[(int)itemType] > 0)
            {
                 return levelInfo.RequiredItemsCountByTypeId[(int)itemType];
            }

            return 0;
        }
    }

    public class SaleableLevelInfo
    {
        [JsonAttribute("p")]
        public Resources Price;

        [JsonAttribute("c")]
        public long ConstructionSeconds;

        [JsonAttribute("d")]
        public long DestructionSeconds;

        [JsonAttribute("l")]
        public int? RequiredUserLevel;

        [JsonAttribute("ro")]
        public RequiredObject[] RequiredObjects;

        [JsonAttribute(".ri")]
        public Dictionary<int, int> RequiredItemsCountByTypeId;

        [JsonAttribute(".ru")]
        public Troops.Troops RequiredTroops;

        [JsonAttribute(".co")]
        public int CompensationMoney;
    }

    public class RequiredObject
    {
        [JsonAttribute("r")]
        public RequiredType RequiredType;

        [JsonAttribute("t")]
        public int TypeId;

        [JsonAttribute("l")]
        public int Level;
    }
}
