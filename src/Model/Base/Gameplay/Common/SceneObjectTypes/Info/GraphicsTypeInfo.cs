/*
 * Holds display data for a type read from JSON: URLs, position, optional size and shop weight, and
 * per-level frame and atlas names keyed by level. GetLevelInfo picks the entry for a level,
 * falling back to the nearest defined level below it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Json;

namespace Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info
{
    public class GraphicsTypeInfo : IDictionaryLevelInfo<GraphicsLevelInfo>
    {
        [JsonAttribute("u")]
        public string Url; // для чертежей ссылка на URL, на картинки

        [JsonAttribute("p")]
        public string PreviewUrl; // для чертежей ссылка на URL, на preview картинки

        [JsonAttribute("x")]
        public int X;

        [JsonAttribute("y")]
        public int Y;

        [JsonAttribute("sx")]
        public int? SizeX;

        [JsonAttribute("sy")]
        public int? SizeY;

        [JsonAttribute("sw")]
        public int? ShopWeight;      //shop-wide sorting

        /// <summary>
        /// Keys are levels and need not be contiguous; GetLevelInfo fills the gaps.
        /// </summary>
        [JsonAttribute("li")]
        public Dictionary<int, GraphicsLevelInfo> LevelDictionary { get; set; }
    }

    public class GraphicsLevelInfo
    {
        [JsonAttribute("u")]
        public string FrameName;

        [JsonAttribute("p")]
        public string AtlasName;

        [JsonAttribute("ox")]
        public int? OffsetX;

        [JsonAttribute("oy")]
        public int? OffsetY;

        [JsonAttribute("bx")]
        public int? BrokenOffsetX;

        [JsonAttribute("by")]
        public int? BrokenOffsetY;
    }

    public static class GraphicsTypeInfoExtension
    {
        /// <summary>
        /// Returns null when there is no dictionary, and the exact entry when one exists. Otherwise
        /// it sorts the keys and keeps the largest key not above level, starting from the smallest.
        /// With keys {1, 5, 10}, level 7 gives 5 and level 12 gives 10, while level 0 is below
        /// every key and still gives 1. A non-null but empty dictionary has no keys[0], so the call
        /// throws.
        /// </summary>
        public static GraphicsLevelInfo GetLevelInfo(this GraphicsTypeInfo info, int level)
        {
            if (info.LevelDictionary == null)
            {
                return null;
            }

            GraphicsLevelInfo res;

            if (info.LevelDictionary.TryGetValue(level, out res))
            {
                return res;
            }

            var keys = info.LevelDictionary.Keys.ToList();

            keys.Sort();

            var defLevel = keys[0];

            for (var i = 1; i < keys.Count; i++)
            {
                if (level >= keys[i])
                {
                    defLevel = keys[i];
                }
            }

            return info.LevelDictionary[defLevel];
        }
    }
}
