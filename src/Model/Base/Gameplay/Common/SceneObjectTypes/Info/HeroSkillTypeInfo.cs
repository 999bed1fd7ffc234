/*
 * Describes a hero skill from JSON: its tier and, per level, a list of stat effects. LevelInfos is
 * read 1-based through GetLevelInfo.
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.EntityEffects.Data;
using Json;

namespace Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info
{
    [Serializable]
    public class HeroSkillTypeInfo : ILeveledTypeInfo<HeroSkillLevelInfo>
    {
        [JsonAttribute("t")]
        public int Tier;

        [JsonAttribute("lc")]
        public HeroSkillLevelInfo[] LevelInfos { get; set; }
    }
    
    [Serializable]
    public class HeroSkillLevelInfo
    {
        [JsonAttribute("b")]
        public List<EntityStatEffect> Effects;
    }
}
