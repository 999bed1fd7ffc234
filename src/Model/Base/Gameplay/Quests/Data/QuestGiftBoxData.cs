/*
 * Describes a quest gift box picture: its image URL, display width and height, and whether it
 * animates.
 */
using Json;

namespace Assets.Model.Base.Gameplay.Quests.Data {
    public class QuestGiftBoxData {
        [JsonAttribute("p")] public string PictureUrl;
        [JsonAttribute("w")] public double Width;
        [JsonAttribute("h")] public double Height;
        [JsonAttribute("a")] public bool Animation;
    }
}
