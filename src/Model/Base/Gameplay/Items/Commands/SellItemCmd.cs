/*
 * Sells an owned item back to the shop through the command "ItemsManager.SellItem". Validate
 * requires a known item type that has sale info with a sell price. Edit removes the item and
 * credits the Resources the server returned as output, not the SellPrice from static data.
 */
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Network.GameServer;
using Json;
using Assets.Model.Base.Common.Errors;

namespace Assets.Model.Base.Gameplay.Items.Commands
{
    public class SellItemCmd : UserEditCmd<SellItemCmd.Input, Resources>
    {
        /// <summary>
        /// Set during Validate. Edit does not read it and works from the input id instead.
        /// </summary>
        private ItemType _item;

        public SellItemCmd(int itemId)
        {
            EventCategory = EventCategory.Shop;
            Init("ItemsManager.SellItem", new Input { Id = itemId });
        }

        protected override void Validate(UserReadContext user, Input input)
        {
            _item = StaticData.Current.GetItemType(input.Id);
            if (_item == null)
                throw new ClientLogicException(ErrorCode.BlackMarket_CannotFindItem, "Cannot find item type");

            if (_item.SaleableInfo == null || _item.SaleableInfo.SellPrice == null)
                throw new ClientLogicException(ErrorCode.BlackMarket_ItemCannotBeBought, "Item is not for sale");
        }

        /// <summary>
        /// The credited amount is whatever the server reply contains, so the result depends on that
        /// reply and not on static data.
        /// </summary>
        protected override void Edit(UserEditContext user, Input input, Resources output)
        {
            user.Items.RemoveItem(input.Id);
            user.Resources.Add(output);
        }

        public class Input
        {
            [JsonAttribute("i")]
            public int Id;
        }
    }
}
