/*
 * JSON-mapped record of one attack on a monster: the energy spent, the list of strikes, the
 * monster's id, type, skin and map position, and the health it has left.
 */
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Map;
using Json;

namespace Assets.Model.Base.Gameplay.Troops
{
    public class MonsterAttackResult
    {
        [JsonAttribute("es")]
        public int EnergySpent;
        [JsonAttribute("s")]
        public List<MonsterStrike> Strikes;
        [JsonAttribute("mi")]
        public long MonsterId;
        [JsonAttribute("hl")]
        public int MonsterLeftHealthPoints;
        [JsonAttribute("mt")]
        public int MonsterTypeId;
        [JsonAttribute("ms")]
        public int MonsterSkinTypeId;
        [JsonAttribute("mp")]
        public MapPos MonsterMapPos;
    }
}
