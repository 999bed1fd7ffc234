/*
 * Boost parameters: a duration in seconds, a speed-up coefficient, and whether support troops are
 * included.
 */
using Json;

namespace Assets.Model.Base.Gameplay.Items.Data
{
    public class ItemBoostData
    {
        [JsonAttribute("d")]
        public double TimeSeconds;
        [JsonAttribute("p")]
        public double SpeedUpCoeficient;
        [JsonAttribute("s")]
        public bool ApplicableForSupportTroops;
    }
}
