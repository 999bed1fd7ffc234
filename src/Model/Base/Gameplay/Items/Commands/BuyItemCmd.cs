/*
 * Buys an item from the shop, as a command sent to "ItemsManager.BuyItem", and can activate it at
 * once. Validate resolves the item type, requires sale info, computes the user's price into
 * _price, checks resources and the daily purchase limit, and records the purchase in raw game
 * data. PreEdit charges _price, puts the item in the inventory unless it will be activated, and
 * bumps purchase counters. Edit activates the item or shows a "bought" notice, then refunds any
 * gap between _price and the price the server reports. Undo reverses PreEdit. All of these read
 * _price, so Validate has to run first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Json;
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Items.Commands
{
    public class BuyItemCmd : UserEditCmd<BuyItemCmd.Input, BuyItemCmd.Output>
    {
        /// <summary>
        /// Set in Validate and reused by PreEdit, Edit and Undo so that all of them charge or
        /// refund the same amount. It stays null until Validate runs.
        /// </summary>
        private Resources _price;
        private readonly bool _showNotification;

        /// <summary>
        /// Only the activate flag goes to the server; showNotification just controls the local
        /// notices in Edit.
        /// </summary>
        public BuyItemCmd(int itemId, bool activate = false, bool showNotification = true)
        {
            _showNotification = showNotification;
            EventCategory = EventCategory.Shop;
            Init("ItemsManager.BuyItem", new Input
                                         {
                                             Id = itemId,
                                             Activate = activate
                                         });
        }

        protected override void Validate(UserReadContext user, Input input)
        {
            var item = StaticData.Current.GetItemType(input.Id);
            if (item == null)
                throw new ClientLogicException(ErrorCode.BlackMarket_CannotFindItem, "Cannot find item type");

            if (item.SaleableInfo == null)
                throw new ClientLogicException(ErrorCode.BlackMarket_ItemCannotBeBought, "Item is not for sale");

            // The price comes from the user's shop instead of directly from SaleableInfo.Price,
            // and it is kept for charging and refunding later.
            _price = user.Shop.GetItemPrice(item);
            if (!user.Resources.IsEnough(_price))
                throw new ClientLogicException(ErrorCode.Generic_NotEnoughResources, "Not enought resources");

            // Besides checking the limit, this also appends the purchase to the per-group lists in
            // raw game data.
            ValidatePurchaseLimit(user, item);
        }

        protected override void PreEdit(UserEditContext user, Input input)
        {
            var item = StaticData.Current.GetItemType(input.Id);
            user.Resources.Substract(_price);
            // An item that will be activated is never placed in the inventory, because Edit
            // activates it directly from the type.
            if (!ShouldActivate(input, item))
                user.Items.AddItem(item.Id);
            user.BlackMarket.IncrementBoughtItemsCount(item);
            user.Buying.Update();
        }

        protected override void Edit(UserEditContext user, Input input, Output output)
        {
            var item = StaticData.Current.GetItemType(input.Id);

            if (ShouldActivate(input, item))
            {
                user.Items.ActivateItem(item, output.ActivateResult);
                // Activation reads item.GraphicsInfo.ActivationMessage with no null check on
                // GraphicsInfo, unlike ActivateItemCmd's notification helper.
                if(_showNotification && item.GraphicsInfo.ActivationMessage != null)
                    AppModel.Notifications.PushLocalizedNotification(item.GraphicsInfo.ActivationMessage.Value, NotificationGroupId.ItemsUse);
            }
            else if (_showNotification)
            {
                AppModel.Notifications.PushLocalizedNotification(Localizer.Instance.Localize("forms-blackMarket-itemHasBought", item.GraphicsInfo.Name), NotificationGroupId.ItemsUse);
            }

            // refund
            if (_price.NotEquals(output.Price))
                user.Resources.Add(_price.Clone().Substract(output.Price));
        }

        /// <summary>
        /// Returns _price, takes back the inventory item only if PreEdit added one, and decrements
        /// the counters. If the item type cannot be found it returns true at once without touching
        /// anything.
        /// </summary>
        protected override bool Undo(UserEditContext user, Input input)
        {
            var item = StaticData.Current.GetItemType(input.Id);
            if (item == null)
                return true;

            user.Resources.Add(_price);
            if (!ShouldActivate(input, item))
                user.Items.RemoveItem(item.Id);
            user.BlackMarket.DecrementBoughtItemsCount(item);
            user.Buying.Update();
            return true;
        }

        /// <summary>
        /// Group 0 means the limit comes from the item's own DailyLimit and counts only purchases
        /// of this item id. Any other group uses the shared limit in BlackMarketData and counts
        /// every purchase in that group.
        /// </summary>
        private static void ValidatePurchaseLimit(UserReadContext user, ItemType item)
        {
            var group = item.SaleableInfo.SaleableGroup;
            var limit = group == 0 
                ? item.SaleableInfo.DailyLimit 
                : StaticData.Current.BlackMarketData.ItemsDailyLimitByGroup[group];

            var boughtItemByGroup = user.RawGameData.CommonData.BoughtItemByGroup;
            // Example: group 0 with a stored list [5, 7, 5] and item 5 gives 2 purchases, while
            // group 3 with four entries gives 4 whatever their ids are.
            var purchased = boughtItemByGroup != null && boughtItemByGroup.ContainsKey(@group) ? (group == 0 ? boughtItemByGroup[@group].Count(typeId => typeId == item.Id) : boughtItemByGroup[@group].Count) : 0;
            // A null limit means the item can be bought any number of times. Resources-kind items
            // get their own error code, and other items get one whose message receives the limit
            // as its {0} parameter.
            if (limit != null && @limit.HasValue && purchased >= limit.Value)
            {
                if(item.KindId == ItemKindId.Resources)
                    throw new ClientLogicException(ErrorCode.Kit_AlreadyBoughtToday, "Kit already bought today");
                throw new ClientLogicException(ErrorCode.BlackMarket_ItemsPurchaseDailyLimitReached, "Items purchase limit reached")
                      {
                          MessageKeyParams = new Dictionary<string, string> { { "{0}", limit.Value.ToString(CultureInfo.InvariantCulture) } }
                      };
            }

            // The purchase is recorded only after the limit check passes, and the dictionary and
            // the group list are created on first use.
            if (boughtItemByGroup == null)
                user.RawGameData.CommonData.BoughtItemByGroup = boughtItemByGroup = new Dictionary<int, List<int>>();
            if (!boughtItemByGroup.ContainsKey(@group))
                boughtItemByGroup.Add(@group, new List<int>());
            boughtItemByGroup[@group].Add(item.Id);
        }

        /// <summary>
        /// An item is activated on purchase if the caller asked for it or if its type is marked
        /// AutoActivate.
        /// </summary>
        private static bool ShouldActivate(Input input, ItemType item)
        {
            return input.Activate || item.AutoActivate;
        }

        public class Input
        {
            [JsonAttribute("i")]
            public int Id;
            [JsonAttribute("b")]
            public bool Activate;
        }

        /// <summary>
        /// Price is the amount the server actually charged, which Edit compares with _price.
        /// ActivateResult is filled when the item is activated on purchase.
        /// </summary>
        public class Output
        {
            [JsonAttribute("p")]
            public Resources Price;

            [JsonAttribute("r")]
            public ActivateItemCmd.Output ActivateResult;
        }

        public class MininBoostActivationResult
        {
            [JsonAttribute("u")]
            public DateTime? Until;
        }
    }
}
