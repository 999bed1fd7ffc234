/*
 * Display state of a scene object: integer position, slot id, and mirrored and hidden flags, read
 * under short JSON keys.
 */
using Json;

namespace Assets.Model.Base.Gameplay.Common.SceneObjects.Info
{
    public class GraphicsObjInfo
    {
        [JsonAttribute("x")]
        public int X;
        [JsonAttribute("y")]
        public int Y;
        [JsonAttribute("m")]
        public bool IsMirrored;
        [JsonAttribute("h")]
        public bool IsHidden;
        [JsonAttribute("s")]
        public int SlotId;
    }
}
