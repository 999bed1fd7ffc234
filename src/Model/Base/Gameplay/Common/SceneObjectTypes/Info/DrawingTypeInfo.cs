/*
 * Holds trade data for a drawing type read from JSON: its part count, a selling coefficient, a
 * price and an optional trade block. IsBlockedForTrade is nullable, so it can be unset as well as
 * true or false.
 */
using Json;

namespace Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info
{
    public class DrawingTypeInfo
    {
        [JsonAttribute("p")]
        public int PartsCount;

        [JsonAttribute("s")]
        public double MiningPerHourSellKoeff;

        // Цена одной части чертежа
        [JsonAttribute("c")]
        public Resources PricePerPart;

        [JsonAttribute("b")]
        public bool? IsBlockedForTrade;

        [JsonAttribute(".i")]
        public bool DrawingsIncluded;
    }
}
