using System;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Static;
using Json;

namespace Assets.Model.Base.Gameplay.Locations.Notes
{
    /// <summary>
    /// Mine block of a location note; the keys are those of the mine data it is copied from.
    /// </summary>
    public class LocationNoteMineData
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

        [JsonAttribute("m")]
        public long? MaxArtifactIssueCost;

        [JsonAttribute("n")]
        public int? AttackersMinimalLevel;

        [JsonAttribute("x")]
        public int? AttackersMaximalLevel;

        /// <summary>
        /// The rarest artifact the mine can issue: the highest rareness among artifact types whose
        /// issue cost is within MaxArtifactIssueCost. Null when the mine has no cost limit or no
        /// artifact fits.
        /// </summary>
        [JsonSkip]
        public ArtifactRareness? MaxArtifactRareness
        {
            get
            {
                if (MaxArtifactIssueCost == null)
                    return null;
                ArtifactRareness? result = null;
                foreach (var sot in StaticData.Current.SceneObjectTypes)
                {
                    var info = sot.ArtifactInfo;
                    if (info == null || info.IssueCost > MaxArtifactIssueCost.Value)
                        continue;
                    if (result == null || info.Rareness > result.Value)
                        result = info.Rareness;
                }
                return result;
            }
        }
    }
}
