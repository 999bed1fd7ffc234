using System;
using Json;

namespace Assets.Model.Base.Gameplay.Locations.Towers
{
    /// <summary>
    /// Antigen a user sent from one tower to another.
    /// </summary>
    public class AntigenTransfer
    {
        [JsonAttribute("d")]
        public DateTime Date;

        [JsonAttribute("u")]
        public long UserId;

        [JsonAttribute("a")]
        public double AntigenSent;

        [JsonAttribute("s")]
        public long SourceTowerId;

        [JsonAttribute("t")]
        public long TargetTowerId;
    }
}
