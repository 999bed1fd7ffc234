/*
 * Drives the boost popup for one troops order, tracked by its id. Subscribe filters factory order
 * changes to that id and also listens to every troop change. GetConstructionInfo re-fetches the
 * factory's current copy of the order by id. The start time comes from the factory's total start
 * time and the finish is rebuilt as now plus total time left; these feed the progress bar. The
 * step counter is derived from the order's total and pending counts.
 */
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Shop.Commands;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Troops;
using Assets.ViewModel.Base.Common.Contextes;

namespace Assets.ViewModel.Base.Forms.Boost
{
    public class TroopsOrderBoostUpdater : BoostUpdater<TroopsOrder>
    {
        public TroopsOrderBoostUpdater(BoostContext context, TroopsOrder modelRef, RefreshableContextSubscriber subscriber) 
            : base(context, modelRef, subscriber)
        {
            ObjectFinder = new TroopsOrderFinder();
            ObjectFinder.SetObject(modelRef);

            if (modelRef != null)
            {
                BoostType = BoostTypeId.InstantTroopsOrder;
            }
        }

        public override void Subscribe(UserReadContext user)
        {
            TroopsOrder order = ModelRef;
            if (order == null)
            {
                return;
            }
            // Only the id is captured, so the filter matches any later order object that carries
            // the same id.
            var orderId = order.Id;
            Subscriber.Enable(user.Troops.Factory.OnTroopsOrderChanged, o => (o.Id == orderId));
            Subscriber.Enable(user.Troops.OnTroopsChanged);
        }

        public override void ExecuteCmdIfNeeded()
        {
            TroopsOrder order = ModelRef;
            if (order == null)
            {
                return;
            }

            // The command references the order by id, not by passing the object.
            var id = order.Id;

            new BuyBoostTdrCmd(BoostTypeId.InstantTroopsOrder, id).Execute();
        }

        public override Resources GetBoostCost(UserReadContext user)
        {
            return user.Shop.GetInstantTroopsOrderPrice(ModelRef);
        }

        protected override void UpdateSpecificProperties(UserReadContext user)
        {
            TroopsOrder order = ModelRef;
            if (order == null)
            {
                return;
            }

            Context.ObjectTypeName.Set(StaticData.GetObjectType(order.TypeId).Name);
            Context.IsOrder.Set(true);

            var constructionInfo = GetConstructionInfo(user);
            if (constructionInfo == null)
            {
                return;                
            }
            UpdateStartValueAndLeftTime(
                constructionInfo.GetProgress(user),
                constructionInfo.GetLeftTime(user));
            // The counter shows total - pending + 1 out of total, so 10 total with 7 pending shows
            // 4 of 10.
            var total = order.TotalCount;
            var pending = order.PendingCount;
            Context.CurrentImprovement.Set(total - pending + 1);
            Context.TotalImprovements.Set(total);
        }

        protected override ConstructionViewModelInfo GetConstructionInfo(UserReadContext user)
        {
            TroopsOrder order = ModelRef;
            if (order == null)
            {
                return null;
            }
            var serverOrder = user.Troops.Factory.GetOrder(order.Id);
            // When the factory no longer knows the order, an empty info is returned instead of
            // null. UpdateSpecificProperties therefore still goes on to the progress update and
            // the counters.
            if (serverOrder == null)
            {
                return new ConstructionViewModelInfo();
            }
            var startTime = user.Troops.Factory.GetOrderTotalStartTime(serverOrder);
            var timeLeft = user.Troops.Factory.GetOrderTotalTimeLeft(serverOrder);
            // Finish is now plus time left, so now 10:00 with 15 minutes left gives 10:15. Without
            // a known time left the stored finish stays null.
            var finishTime = timeLeft.HasValue ? (user.Normalization.Time + timeLeft.Value) : new System.DateTime?();

            return new ConstructionViewModelInfo(startTime, finishTime);
        }

        protected override BoostItemContext CreateBoostItemContext(
            UserReadContext user, ItemType itemType, int count, BoostTypeId boostTypeId, Resources price)
        {
            return new TroopsOrderBoostItemContext(user, itemType, count, boostTypeId, price, ModelRef);
        }
    }
}
