/*
 * Server message whose text has its Keys replaced by the matching Values through
 * StringUtils.FormatByKey.
 */
using Json;

namespace Assets.Model.Base.Gameplay.Items.Data
{
    public class ItemActivationResultMessage
    {
        [JsonAttribute("t")]
        public string Text;
        [JsonAttribute("k")]
        public string[] Keys;
        [JsonAttribute("v")]
        public string[] Values;
    }
}
