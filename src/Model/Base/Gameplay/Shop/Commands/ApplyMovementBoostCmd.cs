/*
 * Applies a movement boost item to one of the user's own units that is moving forward. Validate
 * checks the unit, the item and the payment, remembers the unit in a UnitFinder and caches the
 * item type and any price. Edit then runs with the server's answer: it pays by price or by one
 * owned item and writes the arrival time the server returned. The fields filled in Validate are
 * read in Edit, so Validate must run first on the same instance.
 */
using System;
using System.Linq;
using Json;
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Shop.Commands
{
    /// <summary>
    /// Shortens the trip of my own unit moving forward with a movement boost item, bought with the
    /// boost when asked and when the item is for sale, or taken from the items otherwise. The
    /// server decides the new arrival time.
    /// </summary>
    public class ApplyMovementBoostCmd : UserEditCmd<ApplyMovementBoostCmd.Input, ApplyMovementBoostCmd.Output>
    {
        /// <summary>
        /// Set by Validate and read by Edit; _price stays null unless the item is being bought.
        /// </summary>
        ItemType _item;
        Resources _price;

        /// <summary>
        /// Keeps the unit found in Validate so Edit can find the matching unit in its own user
        /// context.
        /// </summary>
        readonly UnitFinder _unitFinder = new UnitFinder();

        public ApplyMovementBoostCmd(Unit unit, int itemId, bool buyItem)
        {
            EventCategory = EventCategory.Shop;
            var input = new Input { ItemId = itemId, BuyItem = buyItem };
            // The unit id is copied into the input inside a user read scope.
            using (AppModel.ReadUserOrUseCurrent())
            {
                input.UnitId = unit.UnitId;
            }
            Init("ApplyMovementBoost", input);
        }

        protected override void Validate(UserReadContext user, Input input)
        {
            // SingleOrDefault throws if more than one unit matches, instead of returning null.
            var unit = user.Units.Get().SingleOrDefault(u => u.UnitId == input.UnitId && u.StateMovingForward != null && u.OwnerUserId == user.Id);
            if (unit == null)
                throw new ClientLogicException(ErrorCode.Unit_UnitNotFound, "Unit not found or not moving forward");
            _unitFinder.SetObject(unit);

            _item = StaticData.Current.ItemsData.GetItemType(input.ItemId);
            if (_item == null)
                throw new ClientLogicException(ErrorCode.BlackMarket_CannotFindItem, "Invalid item type");
            if (_item.BoostData == null)
                throw new ClientLogicException(ErrorCode.BlackMarket_CannotActivateBoughtItem, "The item is not boost item");

            // A buy request for an item that is not for sale falls through to the owned-item
            // check, so it is paid with an owned item instead.
            if (input.BuyItem && _item.SaleableInfo != null)
            {
                _price = user.Shop.GetItemPrice(_item);
                if (!user.Resources.IsEnough(_price))
                    throw new ClientLogicException(ErrorCode.Generic_NotEnoughResources, "Not enough resources");
            }
            else if (!user.Items.HasItem(input.ItemId))
            {
                throw new ClientLogicException(ErrorCode.BlackMarket_CannotFindBoughtItem, "There is no item with such id");
            }
        }

        protected override void Edit(UserEditContext user, Input input, Output output)
        {
            // The payment is taken once the server agreed, even if the unit has since gone.
            if (_price != null)
                user.Resources.Substract(_price);
            else
                user.Items.RemoveItem(_item.Id, 1);

            var unit = _unitFinder.GetCorrespondingObject(user);
            // If the unit is gone or no longer moving forward, the payment above still stands, but
            // no arrival time changes, no state event is queued and no message is shown.
            if (unit == null || unit.StateMovingForward == null) return;
            unit.StateMovingForward.ArrivalTime = output.ArrivalTime;
            user.Units.OnUnitStateChanged.Enqueue(unit);

            if (_item.GraphicsInfo.ActivationMessage != null)
                AppModel.Notifications.PushLocalizedNotification(_item.GraphicsInfo.ActivationMessage.Value, NotificationGroupId.ItemsUse);
        }

        public class Input
        {
            [Json.Json("i")]
            public long UnitId;
            [Json.Json("b")]
            public int ItemId;
            [Json.Json(".b")]
            public bool BuyItem;
        }

        public class Output
        {
            [Json.Json("a")]
            public DateTime ArrivalTime;
        }
    }
}
