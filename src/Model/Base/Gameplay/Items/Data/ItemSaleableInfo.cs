/*
 * Shop data for an item type. In BuyItemCmd, a SaleableGroup of 0 applies this DailyLimit to the
 * single item, while any other group uses a shared group limit, and a null DailyLimit means there
 * is no limit. A null SellPrice makes SellItemCmd refuse the sale.
 */
using System.Collections.Generic;
using Json;
using Assets.Model.Base.Gameplay.Common;

namespace Assets.Model.Base.Gameplay.Items.Data
{
    public class ItemSaleableInfo
    {
        [JsonAttribute("p")]
        public Resources Price;
        [JsonAttribute("d")]
        public List<ItemDiscountGroup> DiscountGroups;
        [JsonAttribute("n")]
        public int MinLevel;
        [JsonAttribute("x")]
        public int MaxLevel;
        [JsonAttribute("sp")]
        public Resources SellPrice;
        [JsonAttribute("g")]
        public int SaleableGroup;
        [JsonAttribute("l")]
        public int? DailyLimit;
        
        public ItemSaleableInfo()
        {
        }

        public ItemSaleableInfo(Resources price, int minLevel = 0, int maxLevel = 0)
        {
            Price = price;
            MinLevel = minLevel;
            MaxLevel = maxLevel;
        }
    }
}
