/*
 * Serializable mine state of a location, exchanged as JSON with short keys. The mine lives
 * TimeToLiveDays from TimeFound and yields ResourceTotal evenly over that span.
 * CollectedResourceLimit caps what builds up between collections, and a null LastCollectionTime
 * makes collection count from occupation start.
 */
using System;
using Json;
using Assets.Model.Base.Common.Analytics;

namespace Assets.Model.Base.Gameplay.Locations.Mines
{
    [Serializable]
    public class LocationMineData
    {
        [JsonAttribute("t")]
        public int TypeId;

        [JsonAttribute("r")]
        public double ResourceTotal;

        [JsonAttribute("f")]
        public DateTime TimeFound;

        [JsonAttribute("l")]
        public double TimeToLiveDays;

        [JsonAttribute("b")]
        public double CollectedResourceLimit;

        [JsonAttribute("d")]
        public double CollectionTimeDelayHours;

        [JsonAttribute("s")]
        public DateTime? LastCollectionTime;

        [JsonAttribute("m")]
        public long? MaxArtifactIssueCost;

        [JsonAttribute("n")]
        public int? AttackersMinimalLevel;

        [JsonAttribute("x")]
        public int? AttackersMaximalLevel;
    }
}
