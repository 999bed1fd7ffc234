/*
 * Resource boost parameters: the resources granted and how long the boost lasts, in seconds.
 */
using Json;
using Assets.Model.Base.Gameplay.Common;

namespace Assets.Model.Base.Gameplay.Items.Data
{
    public class ItemResourceBoostData
    {
        [JsonAttribute("r")]
        public Resources Resources;
        [JsonAttribute("d")]
        public double DurationSeconds;
    }
}
