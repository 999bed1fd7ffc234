using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Views.Common.Binding.UI
{
    /// <summary>
    /// The sprite names of the alliance achievements, one list a type (by AllianceAchievementTypeId)
    /// holding one name a level.
    /// </summary>
    public class AllianceAchSpriteNameHelper : MonoBehaviour
    {
        [Serializable]
        public class AchievementSprites
        {
            public List<string> LevelSprites = new List<string>();
        }

        public List<AchievementSprites> Achievements = new List<AchievementSprites>();

        /// <summary>
        /// A level past the last one gets the last sprite, a level below 0 the first; an unknown
        /// type gets an empty name.
        /// </summary>
        public string GetSpriteName(int typeId, int level)
        {
            if (typeId < 0 || typeId >= Achievements.Count)
            {
                return string.Empty;
            }

            var sprites = Achievements[typeId].LevelSprites;
            if (sprites.Count == 0)
            {
                return string.Empty;
            }
            return sprites[Mathf.Clamp(level, 0, sprites.Count - 1)];
        }
    }
}
