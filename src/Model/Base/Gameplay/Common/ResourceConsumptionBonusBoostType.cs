/*
 * A serialized consumption-boost offer holding type, percentage, price and period; the
 * parameterless constructor leaves every field at its default for deserialization.
 */
using Assets.Model.Base.Gameplay.Alliances;
using Assets.Model.Base.Gameplay.Users;
using Json;

namespace Assets.Model.Base.Gameplay.Common
{
    public class ResourceConsumptionBonusBoostType
    {
        [Json("t")]
        public BoostTypeId BoostTypeId;

        [Json("s")]
        public int Percentage;

        [Json("r")]
        public Resources Price;

        [Json("p")]
        public double Period;

        public ResourceConsumptionBonusBoostType()
        {
        }

        public ResourceConsumptionBonusBoostType(BoostTypeId boostTypeId, int percentage, double period, Resources price)
        {
            this.BoostTypeId = boostTypeId;
            this.Percentage = percentage;
            this.Price = price;
            this.Period = period;
        }

        /// <summary>
        /// Takes a mining boost type and matches on type id and percentage only; price and period
        /// are ignored, and null gives false.
        /// </summary>
        public bool Equals(ResourceMiningBoostType other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            return other.BoostTypeId == this.BoostTypeId && other.Percentage == this.Percentage;
        }
    }
}
