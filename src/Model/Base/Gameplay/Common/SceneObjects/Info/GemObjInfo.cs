/*
 * Gem object state: its slot id, which starts at -1.
 */
using Json;

namespace Assets.Model.Base.Gameplay.Common.SceneObjects.Info
{
    public class GemObjInfo
    {
        [JsonAttribute("s")]
        public int SlotId = -1;
    }
}
