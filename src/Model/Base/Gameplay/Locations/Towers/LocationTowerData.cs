using System;
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Static;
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

        /// <summary>
        /// Resources contributed so far towards the next level.
        /// </summary>
        [JsonAttribute("r")]
        public Resources Resources;

        [JsonAttribute("at")]
        public List<AntigenTransfer> AntigenTransferHistory;

        [JsonAttribute("am")]
        public List<AntigenMutation> AntigenMutationHistory;

        [JsonAttribute("rt")]
        public List<ResourceTransfer> ResourceTransferHistory;

        /// <summary>
        /// Stock over the limit of the tower's level, both whole, for example "120/500".
        /// </summary>
        [JsonSkip]
        public string AntigenToMaxAntigenString
        {
            get { return string.Format("{0}/{1}", (int)Antigen, (int)StaticData.Current.TowerData.AntigenLimitByLevel[Level - 1]); }
        }
    }
}
