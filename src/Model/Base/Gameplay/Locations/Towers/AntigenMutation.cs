using System;
using Json;

namespace Assets.Model.Base.Gameplay.Locations.Towers
{
    /// <summary>
    /// Antigen a user spent at a tower on mutating troops.
    /// </summary>
    public class AntigenMutation
    {
        [JsonAttribute("d")]
        public DateTime Date;

        [JsonAttribute("u")]
        public long UserId;

        [JsonAttribute("a")]
        public double AntigenSpent;
    }
}
