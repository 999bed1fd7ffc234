/*
 * Promo payload read from the single-letter JSON keys: "i" for the image, "l" for the redirect and
 * "t" for the text.
 */
using Json;

namespace Assets.Model.Base.Network.PromoServer
{
    public class PromoResponseDto
    {
        [JsonAttribute("i")]
        public string ImageUri;

        [JsonAttribute("l")]
        public string RedirectUri;

        [JsonAttribute("t")]
        public string Text;
    }
}
