/*
 * Pairs a gem type id with its level under JSON keys t and l.
 */
using Json;

namespace Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info
{
    public class ActiveGem
    {
        [JsonAttribute("t")]
        public int GemTypeId;

        [JsonAttribute("l")]
        public int Level;
    }
}
