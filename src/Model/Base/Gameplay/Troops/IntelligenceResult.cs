/*
 * Serialized data container that pairs an army, a resource amount and a list of hero battle info
 * under short JSON keys.
 */
using Assets.Model.Base.Gameplay.Common;
using Json;

namespace Assets.Model.Base.Gameplay.Troops
{
    public class IntelligenceResult {

        [JsonAttribute("i")]
        public Troops Troops;
        [JsonAttribute("c")]
        public Resources Resources;
        [JsonAttribute(".h")]
        public System.Collections.Generic.List<BattleResult.HeroBattleInfo> HeroInfo;
    }
}
