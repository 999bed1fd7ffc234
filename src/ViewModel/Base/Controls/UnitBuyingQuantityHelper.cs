using System;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;

namespace Assets.ViewModel.Base.Controls
{
    /// <summary>
    /// How many units of a price the held resources pay for.
    /// </summary>
    public static class UnitBuyingQuantityHelper
    {
        /// <summary>
        /// The smallest whole count over the resources the price asks for; a price that asks for
        /// nothing gives 0. For example 250 uranium against 100 per unit gives 2.
        /// </summary>
        public static int CaltulateAvalaibelQuantity(Resources resources, Resources price)
        {
            var quantity = double.MaxValue;
            quantity = Limit(quantity, resources.GoldMoney, price.GoldMoney);
            quantity = Limit(quantity, resources.Money, price.Money);
            quantity = Limit(quantity, resources.Uranium, price.Uranium);
            quantity = Limit(quantity, resources.Titanite, price.Titanite);
            quantity = Limit(quantity, resources.Biochips, price.Biochips);
            quantity = Limit(quantity, resources.BlackCrystals, price.BlackCrystals);
            quantity = Limit(quantity, resources.Silver, price.Silver);

            return quantity == double.MaxValue ? 0 : (int) Math.Min(quantity, int.MaxValue);
        }

        /// <summary>
        /// Construction blocks are paid in resources like units.
        /// </summary>
        public static int CaltulateAvalaibelConstructionBlocksQuantity(UserReadContext user, Resources resources, Resources price)
        {
            return CaltulateAvalaibelQuantity(resources, price);
        }

        private static double Limit(double quantity, double held, double perUnit)
        {
            if (perUnit <= 0)
                return quantity;

            return Math.Min(quantity, Math.Floor(Math.Max(held, 0) / perUnit));
        }
    }
}
