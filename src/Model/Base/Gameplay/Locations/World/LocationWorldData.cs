using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Units;
using Json;

namespace Assets.Model.Base.Gameplay.Locations.World
{
    /// <summary>
    /// Units at or on the way to a location; the key is that of the user's world data units.
    /// </summary>
    public class LocationWorldData
    {
        [JsonAttribute("u")]
        public List<Unit> Units;
    }
}
