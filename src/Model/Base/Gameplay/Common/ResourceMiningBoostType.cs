/*
 * Defines mining-boost offers plus helpers that classify boost type ids. ResourceMiningBoostType
 * carries type, percentage, price, period and item id. BoostTypeIdEx decides which ids are
 * resource boosts and maps each id to an item kind, building that mapping on the resource-boost
 * check.
 */
using Assets.Model.Base.Gameplay.Items.Data;
using Json;

namespace Assets.Model.Base.Gameplay.Common
{
    public class ResourceMiningBoostType
    {
        [Json("t")]
        public BoostTypeId BoostTypeId;

        [Json("s")]
        public int Percentage;

        [Json("r")]
        public Resources Price;

        [Json("p")]
        public double Period;

        [Json(".i")]
        public int ItemId;

        /// <summary>
        /// Equal by type id and percentage only, so two offers that differ only in price, period or
        /// item id compare equal; null gives false.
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

    public static class BoostTypeIdEx
    {
        public static bool IsResourceBoost(this BoostTypeId typeId)
        {
            // Exactly four ids count (money, titanite, uranium and silver); any other id,
            // TroopsMovingForward included, gives false.
            return typeId == BoostTypeId.ResourcesMoney || typeId == BoostTypeId.ResourcesTitanite || typeId == BoostTypeId.ResourcesUranium || typeId == BoostTypeId.ResourcesSilver;
        }

        /// <summary>
        /// Resource boosts map to ItemEffect, TroopsMovingForward to MovementBoost, and all other types
        /// to TimeBoost.
        /// </summary>
        public static ItemKindId ToItemKindId(this BoostTypeId typeId)
        {
            if (typeId.IsResourceBoost())
            {
                return ItemKindId.ItemEffect;
            }

            return typeId == BoostTypeId.TroopsMovingForward ? ItemKindId.MovementBoost : ItemKindId.TimeBoost;
        }
    }
}
