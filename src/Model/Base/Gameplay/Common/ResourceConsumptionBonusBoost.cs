/*
 * A serialized active consumption boost: its type, percentage and expiry time.
 */
using System;
using Json;

namespace Assets.Model.Base.Gameplay.Common
{
    public class ResourceConsumptionBonusBoost
    {
        [Json("t")]
        public BoostTypeId TypeId;

        [Json("p")]
        public int BoostPercentage;

        [Json("d")]
        public DateTime Until;
    }
}
