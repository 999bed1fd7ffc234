using System;
using Json;

namespace Assets.Model.Base.Gameplay.Locations.Notes
{
    /// <summary>
    /// Tower block of a location note: the level and when the tower started consuming.
    /// </summary>
    public class LocationNoteTowerData
    {
        [JsonAttribute("l")]
        public int Level;

        [JsonAttribute("c")]
        public DateTime? ConsumptionStartTime;
    }
}
