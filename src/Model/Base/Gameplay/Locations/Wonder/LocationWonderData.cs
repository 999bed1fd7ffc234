using System;
using System.Collections.Generic;
using Json;

namespace Assets.Model.Base.Gameplay.Locations.Wonder
{
    /// <summary>
    /// Wonder state of a location: siege times and the bonuses its holder gave out.
    /// </summary>
    public class LocationWonderData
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

        /// <summary>
        /// Wonder bonus id by the id it was given to.
        /// </summary>
        [JsonAttribute("b")]
        public Dictionary<long, int> Bonuses;

        [JsonAttribute("a")]
        public bool IsBonusesApplied;

        [JsonAttribute("r")]
        public DateTime? BonusResetTime;

        [JsonAttribute("n")]
        public DateTime? NextBonusChangeEnabledTime;
    }
}
