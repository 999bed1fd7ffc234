/*
 * Drives the boost popup for the hero's current craft order. The update, cost and
 * construction-info paths each read user.Hero.CurrentCraftOrder afresh and return early or return
 * an empty value when there is no order. Progress and remaining time come from the order's start
 * and finish times measured against user.Normalization.Time, and both are handed to the base
 * UpdateStartValueAndLeftTime. Buying sends a BuyBoostTdrCmd keyed by the boost type and
 * CraftingOrderTabContext.MeaninglessMagicId instead of an order id.
 */
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Shop.Commands;
using Assets.ViewModel.Base.Forms.Hero;

namespace Assets.ViewModel.Base.Forms.Boost
{
    public class CraftingBoostUpdater : BoostUpdater
    {
        public CraftingBoostUpdater(BoostContext context)
            : base(context)
        {
            BoostType = BoostTypeId.InstantCraftOrder;
        }

        public override void ExecuteCmdIfNeeded()
        {
            // This sends the command without checking for an order first.
            new BuyBoostTdrCmd(BoostType, CraftingOrderTabContext.MeaninglessMagicId).Execute();
        }

        protected override void UpdateSpecificProperties(UserReadContext user)
        {
            CraftOrder order = user.Hero.CurrentCraftOrder;
            if (order == null)
            {
                return;
            }

            // These flags are set before the time check, so an order with missing times still
            // shows as an order with a free boost coming, just without a progress update.
            Context.FreeBoostComing.Set(true);
            Context.IsOrder.Set(true);

            if (!order.ConstructionFinishTime.HasValue || !order.ConstructionStartTime.HasValue)
            {
                return;
            }

            var dateTimeNow = user.Normalization.Time;

            var leftSec = (order.ConstructionFinishTime.Value - dateTimeNow).TotalSeconds;
            var fullSec = (order.ConstructionFinishTime.Value - order.ConstructionStartTime.Value).TotalSeconds;
            // For example, start 12:00, finish 12:30 and now 12:15 give leftSec 900 and fullSec
            // 1800, so progress is 50.
            var progress = (int)(100 * (1 - (leftSec / fullSec)));
            var left = order.ConstructionFinishTime.Value - user.Normalization.Time;
            UpdateStartValueAndLeftTime(progress, left);
        }

        public override Resources GetBoostCost(UserReadContext user)
        {
            CraftOrder order = user.Hero.CurrentCraftOrder;
            if (order == null)
            {
                return new Resources();
            }

            // An order without both times costs nothing. Otherwise the shop's instant price for
            // InstantCraftOrder is returned, and this method does not look at the time left.
            if (!order.ConstructionFinishTime.HasValue || !order.ConstructionStartTime.HasValue)
            {
                return new Resources();
            }

            return user.Shop.GetInstantObjectPrice(BoostTypeId.InstantCraftOrder);
        }

        protected override ConstructionViewModelInfo GetConstructionInfo(UserReadContext user)
        {
            CraftOrder order = user.Hero.CurrentCraftOrder;
            if (order == null)
            {
                // With no order an empty info is returned, whose stored start and finish times are
                // null.
                return new ConstructionViewModelInfo();
            }

            var info = new ConstructionViewModelInfo(order.ConstructionStartTime, order.ConstructionFinishTime);
            return info;
        }

        protected override BoostItemContext CreateBoostItemContext(UserReadContext user, ItemType itemType, int count, BoostTypeId boostTypeId, Resources price)
        {
            return new CraftingBoostItemContext(user, itemType, count, boostTypeId, price);
        }
    }
}
