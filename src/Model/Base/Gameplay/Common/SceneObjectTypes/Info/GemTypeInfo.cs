/*
 * Describes a gem type from JSON: the type ids it affects and one GemLevelInfo per level. Each
 * level carries a GemBonus with one attack value and four defence values.
 */
using System.Collections.Generic;
using Json;

namespace Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info
{
    public class GemTypeInfo: ILeveledTypeInfo<GemLevelInfo>
    {
        [JsonAttribute("a")]
        public List<int> AffectedTypes;

        /// <summary>
        /// The private setter stops code outside the class from replacing the array. GetLevelInfo
        /// reads it 1-based, so level 1 is element 0.
        /// </summary>
        [JsonAttribute("li")]
        public GemLevelInfo[] LevelInfos { get; private set; }
    }

    public class GemLevelInfo
    {
        [JsonAttribute("b")]
        public GemBonus Bonus;
    }

    public class GemBonus
    {
        [JsonAttribute("a")]
        public double AttackBonus;

        [JsonAttribute("i")]
        public double DefenceInfantryBonus;

        [JsonAttribute("r")]
        public double DefenceArmouredBonus;

        [JsonAttribute("t")]
        public double DefenceArtilleryBonus;

        [JsonAttribute("s")]
        public double DefenceAerospaceBonus;
    }
}
