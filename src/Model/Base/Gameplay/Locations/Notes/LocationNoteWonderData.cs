using System;
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Locations.Wonder;
using Json;

namespace Assets.Model.Base.Gameplay.Locations.Notes
{
    /// <summary>
    /// Wonder block of a location note; the keys are those of the wonder data it is copied from.
    /// </summary>
    public class LocationNoteWonderData
    {
        [JsonAttribute("o")]
        public DateTime? LastChangeOfOwnership;

        [JsonAttribute("s")]
        public DateTime? SiegeStartTime;

        [JsonAttribute("c")]
        public DateTime? SiegeCloseTime;

        [JsonAttribute("st")]
        public WonderState SiegeState;

        [JsonAttribute("h")]
        public List<long> SiegeHistory;

        [JsonAttribute("b")]
        public Dictionary<long, int> Bonuses;

        [JsonAttribute("a")]
        public bool IsBonusesApplied;
    }
}
