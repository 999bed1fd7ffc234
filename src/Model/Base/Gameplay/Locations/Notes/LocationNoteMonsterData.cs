using System;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Json;

namespace Assets.Model.Base.Gameplay.Locations.Notes
{
    /// <summary>
    /// Monster block of a location note; the keys are those of the monster data it is copied
    /// from. The time of death is not part of a note, so death is read from the health points.
    /// </summary>
    public class LocationNoteMonsterData
    {
        [JsonAttribute("t")]
        public int MonsterTypeId;

        [JsonAttribute("s")]
        public int MonsterSkinTypeId;

        [JsonAttribute("hp")]
        public int CurrentHealthPoints;

        [JsonAttribute("f")]
        public DateTime TimeFound;

        [JsonSkip]
        public bool IsDead
        {
            get { return CurrentHealthPoints <= 0; }
        }

        /// <summary>
        /// The monster escapes TimeToEscapeMinutes after it was found.
        /// </summary>
        [JsonSkip]
        public bool IsGone
        {
            get { return IsGoneOptimized(StaticData.Current.MonsterData.GetMonsterType(MonsterTypeId)); }
        }

        /// <summary>
        /// Same as IsGone, for a caller that already holds the monster type.
        /// </summary>
        public bool IsGoneOptimized(MonsterType type)
        {
            return (AppModel.ServerTime.UtcNow - TimeFound).TotalMinutes >= type.TimeToEscapeMinutes;
        }
    }
}
