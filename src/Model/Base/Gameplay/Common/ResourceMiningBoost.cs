/*
 * A serialized active mining boost with its expiry time and an optional black market item id.
 */
using System;
using Json;

namespace Assets.Model.Base.Gameplay.Common
{
    public class ResourceMiningBoost
    {
        [Json("t")]
        public BoostTypeId TypeId;

        [Json("p")]
        public int BoostPercentage;

        [Json("d")]
        public DateTime Until;

        [Json("bi")]
        public int? BlackMarketItemId;

        public TimeSpan LeftTime
        {
            get
            {
                // Uses server time, not the device clock; the result goes negative once Until has
                // passed, e.g. Until 12:00 with server time 12:10 gives minus ten minutes.
                return Until - AppModel.ServerTime.UtcNow;
            }
        }
    }
}
