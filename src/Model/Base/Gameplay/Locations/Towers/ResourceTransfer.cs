using System;
using Assets.Model.Base.Gameplay.Common;
using Json;

namespace Assets.Model.Base.Gameplay.Locations.Towers
{
    /// <summary>
    /// Resources a user contributed to a tower.
    /// </summary>
    public class ResourceTransfer
    {
        [JsonAttribute("d")]
        public DateTime Date;

        [JsonAttribute("u")]
        public long UserId;

        [JsonAttribute("r")]
        public Resources Resources;
    }
}
