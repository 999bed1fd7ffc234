using System;
using System.Collections.Generic;
using Json;

namespace Assets.Model.Base.Gameplay.Locations.Towers
{
    /// <summary>
    /// Tower (emitter) state of a location: level, antigen stock and the transfer histories.
    /// </summary>
    public class LocationTowerData
    {
        [JsonAttribute("l")]
        public int Level;

        [JsonAttribute("a")]
        public double Antigen;

        [JsonAttribute("c")]
        public DateTime? ConsumptionStartTime;

        [JsonAttribute("at")]
        public List<AntigenTransfer> AntigenTransferHistory;

        [JsonAttribute("am")]
        public List<AntigenMutation> AntigenMutationHistory;

        [JsonAttribute("rt")]
        public List<ResourceTransfer> ResourceTransferHistory;
    }
}
