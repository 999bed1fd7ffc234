/*
 * JSON-mapped bonus holding resources, troops and a skill point count, read under the keys r, t
 * and s.
 */
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Technologies;
using Assets.Model.Base.Gameplay.Troops;
using Json;

namespace Assets.Model.Base.Gameplay.Raids.Data
{
    public class RaidLocationStoryBonus
    {
        [Json("r")]
        public Resources Resources;

        [Json("t")]
        public Troops.Troops Troops;

        [Json("s")]
        public int SkillPoints;
    }
}
