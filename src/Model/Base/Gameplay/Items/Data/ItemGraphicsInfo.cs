/*
 * Display data for an item type: localized name, description, activation message and capacity
 * description with a color string, plus icon URLs. ActivationMessage is the fallback notification
 * text when an item is bought or activated.
 */
using Json;
using Assets.Model.Base.Common.Localization;

namespace Assets.Model.Base.Gameplay.Items.Data
{
    public class ItemGraphicsInfo
    {
        [JsonAttribute("n")]
        public LocalizedText Name;
        [JsonAttribute("d")]
        public LocalizedText Description;
        [JsonAttribute("t")]
        public LocalizedText ActivationMessage;
        [JsonAttribute("c")]
        public LocalizedText CapacityDescription;
        [JsonAttribute("o")]
        public string CapacityDescriptionColor;

        // Resources
        [JsonAttribute("i")]
        public string IconUrl;
        [JsonAttribute("s")]
        public string SubIconUrl;
    }
}
