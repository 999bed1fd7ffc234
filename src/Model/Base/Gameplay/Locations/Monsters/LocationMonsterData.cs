/*
 * Serializable monster state of a location; LocationNote copies every field except TimeOfDeath
 * into its monster info.
 */
using System;
using Json;

namespace Assets.Model.Base.Gameplay.Locations.Monsters
{
    [Serializable]
    public class LocationMonsterData
    {
        [JsonAttribute("t")]
        public int MonsterTypeId;

        [JsonAttribute("s")]
        public int MonsterSkinTypeId;

        [JsonAttribute("hp")]
        public int CurrentHealthPoints;

        [JsonAttribute("f")]
        public DateTime TimeFound;

        [JsonAttribute("td")]
        public DateTime? TimeOfDeath;
    }
}
