/*
 * Manages the troop production queue stored in the user's troops factory. The read-only base takes
 * the factory, construction data and game data when it is built. It answers queries over the order
 * list: lookups by id or queue type, time estimates per order and per queue, and progress
 * percentages. These come from construction ticks and the remaining time of the unit in progress.
 * The editable subclass changes the list and enqueues each changed order on OnTroopsOrderChanged.
 * AddOrder splits a request into orders capped by GetMaxOrderSize, RemoveOrder cancels pending
 * units from the newest order backwards, AddBuiltTroops delivers finished units, and
 * RefreshTroopsFinishedNtf reschedules the queue's local notification.
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Quests.Completions;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Gameplay.Users.Data;

namespace Assets.Model.Base.Gameplay.Troops
{
    public abstract class TroopsFactoryWrapperReadOnly
    {
        protected static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);
    
        protected readonly TroopsFactory Factory;
        protected readonly ConstructionData ConstructionData;
        protected readonly UserGameData GameData;

        public readonly UserEvent<TroopsOrder> OnTroopsOrderChanged =
            new UserEvent<TroopsOrder>("Construction.OnTroopsOrderChanged");

        /// <summary>
        /// A read-only view over the live list, so later changes to the orders show through it.
        /// </summary>
        public IEnumerable<TroopsOrder> Orders
        {
            get { return Factory.Orders.AsReadOnly(); }
        }
        public int OrdersCount
        {
            get { return Factory.Orders.Count; }
        }

        protected TroopsFactoryWrapperReadOnly(User user)
        {
            Factory = user.GameData.TroopsData.TroopsFactory.MustBeUpdatable();
            ConstructionData = user.GameData.ConstructionData.MustBeUpdatable();
            GameData = user.GameData.MustBeUpdatable();
        }

        public TroopsOrder GetOrder(long id)
        {
            for (int i = 0; i < Factory.Orders.Count; i++)
            {
                var order = Factory.Orders[i];
                if (order.Id == id)
                {
                    return order;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns a new array in list order, empty rather than null when nothing matches.
        /// </summary>
        public TroopsOrder[] GetOrders(TroopsQueueTypeId troopsQueueType)
        {
            List<TroopsOrder> result = new List<TroopsOrder>();
            for (int i = 0; i < Factory.Orders.Count; i++)
            {
                var order = Factory.Orders[i];
                if (order.TroopsQueueType == troopsQueueType)
                {
                    result.Add(order);
                }
            }

            return result.ToArray();
        }

        public TroopsOrder GetFirstOrder(TroopsQueueTypeId troopsQueueType)
        {
            for (int i = 0; i < Factory.Orders.Count; i++)
            {
                var order = Factory.Orders[i];
                if (order.TroopsQueueType == troopsQueueType)
                {
                    return order;
                }
            }

            return null;
        }

        /// <summary>
        /// True if any order belongs to a real queue; orders with queue type None are ignored.
        /// </summary>
        public bool HasAnyOrder()
        {
            for (int i = 0; i < Factory.Orders.Count; i++)
            {
                var order = Factory.Orders[i];
                if (order.TroopsQueueType != TroopsQueueTypeId.None)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Scans from the end, so it returns the newest order in that queue. AddOrder and
        /// RemoveOrder use this to work on the tail of a queue.
        /// </summary>
        public TroopsOrder GetLastOrder(TroopsQueueTypeId troopsQueueType)
        {
            for (int i = Factory.Orders.Count - 1; i >= 0; i--)
            {
                var order = Factory.Orders[i];
                if (order.TroopsQueueType == troopsQueueType)
                {
                    return order;
                }
            }

            return null;
        }

        public TroopsOrder[] GetOrdersInProgress()
        {
            List<TroopsOrder> result = new List<TroopsOrder>();
            for (int i = 0; i < Factory.Orders.Count; i++)
            {
                var order = Factory.Orders[i];
                if (order.IsInProgress)
                {
                    result.Add(order);
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Caps the number of units in one order. Some special forces and incubator types are
        /// matched by id first, together with their Gold and Mutant variants. Other types fall back
        /// to their troops group: an Armoured or Armoured2 unit gets 25, and an aerospace recon
        /// unit gets 25 while other aerospace units get 5. Groups without a case get
        /// Int64.MaxValue, so a single order can hold any count.
        /// </summary>
        public static long GetMaxOrderSize(SceneObjectType sot)
        {
            if (sot.Id == (int)TroopsTypeId.SpecialForcesInfantryUnit1 || sot.Id == (int)TroopsTypeId.SpecialForcesInfantryUnit1Gold || sot.Id == (int)TroopsTypeId.SpecialForcesInfantryUnit1Mutant)
                return 50;

            if (sot.Id == (int)TroopsTypeId.SpecialForcesInfantryUnit2 || sot.Id == (int)TroopsTypeId.SpecialForcesInfantryUnit2Gold || sot.Id == (int)TroopsTypeId.SpecialForcesInfantryUnit2Mutant)
                return 50;
            if (sot.Id == (int)TroopsTypeId.SpecialForcesInfantryUnit3 || sot.Id == (int)TroopsTypeId.SpecialForcesInfantryUnit3Gold || sot.Id == (int)TroopsTypeId.SpecialForcesInfantryUnit3Mutant)
                return 25;
            if (sot.Id == (int)TroopsTypeId.SpecialForcesInfantryUnit4 || sot.Id == (int)TroopsTypeId.SpecialForcesInfantryUnit4Gold || sot.Id == (int)TroopsTypeId.SpecialForcesInfantryUnit4Mutant)
                return 10;

            if (sot.Id == (int)TroopsTypeId.IncubatorUnit4 || sot.Id == (int)TroopsTypeId.IncubatorUnit4Gold)
                return 8;

            switch (sot.TroopsInfo.GroupId)
            {
                case TroopsGroupId.Infantry:
                case TroopsGroupId.Infantry2:
                    return 100;
                case TroopsGroupId.Armoured:
                case TroopsGroupId.Armoured2:
                    return 25;
                case TroopsGroupId.Artillery:
                case TroopsGroupId.Artillery2:
                    return 10;
                case TroopsGroupId.Aerospace:
                case TroopsGroupId.Aerospace2:
                    return sot.TroopsInfo.KindId == TroopsKindId.Recon ? 25 : 5;
                default:
                    return Int64.MaxValue;
            }
        }

        /// <summary>
        /// Only the four base groups map to a sample unit type. A group counts as enabled when
        /// buying that unit reports no missing objects, and every other group, including the 2
        /// variants, returns false.
        /// </summary>
        public bool IsOrderEnabled(UserReadContext user, TroopsGroupId id)
        {
            SceneObjectType checkPlasmaReactorData = null;
            switch (id)
            {
                case TroopsGroupId.Infantry:
                    checkPlasmaReactorData = StaticData.GetObjectType((int)TroopsTypeId.InfantryUnit1);
                    break;
                case TroopsGroupId.Armoured:
                    checkPlasmaReactorData = StaticData.GetObjectType((int)TroopsTypeId.ArmoredUnit1);
                    break;
                case TroopsGroupId.Artillery:
                    checkPlasmaReactorData = StaticData.GetObjectType((int)TroopsTypeId.ArtilleryUnit1);
                    break;
                case TroopsGroupId.Aerospace:
                    checkPlasmaReactorData = StaticData.GetObjectType((int)TroopsTypeId.AirUnit1);
                    break;
            }

            if (checkPlasmaReactorData != null)
            {
                var lack = user.Buying.GetBuyingObject(checkPlasmaReactorData).Buyable.MissingObjects;
                return lack == null || lack.Count == 0;
            }

            return false;
        }

        /// <summary>
        /// Adds up the remaining time of the whole order. The unit in progress adds its LeftTime
        /// and each other pending unit adds a full build period. For example, 5 pending units at 60
        /// s each with 20 s left on the current one give 4*60+20 = 260 s. With no running unit, all
        /// pending units count in full. Returns null for a null order or an unknown type.
        /// </summary>
        public TimeSpan? GetOrderTotalTimeLeft(TroopsOrder order)
        {
            if (order == null)
                return null;

            var sot = StaticData.GetObjectType(order.TypeId);
            if (sot == null)
                return null;

            long constructionTicks = ConstructionData.GetConstructionTicks(order);
            double construcionSeconds = TimeSpan.FromTicks(constructionTicks).TotalSeconds;

            long fullCount = order.PendingCount - (order.ConstructionInfo.LeftTime != null ? 1 : 0);

            double firstOrderLeftTime = order.ConstructionInfo.LeftTime != null
                ? order.ConstructionInfo.LeftTime.Value.TotalSeconds
                : 0;

            return TimeSpan.FromSeconds(fullCount * construcionSeconds + firstOrderLeftTime);
        }

        /// <summary>
        /// Picks the order that finishes soonest. A null time never beats a known one, ties keep
        /// the earlier index, and if every time is null the first order is returned.
        /// </summary>
        public TroopsOrder GetOrderWithMinimalTotalTimeLeft(TroopsOrder[] orders)
        {
            if (orders == null || orders.Length == 0)
            {
                return null;
            }

            var queueTimes = new TimeSpan?[orders.Length];
            for (int i = 0; i < orders.Length; i++)
            {
                queueTimes[i] = GetOrderTotalTimeLeft(orders[i]);
            }

            int minIndex = 0;
            var lastTime = queueTimes[0];
            for (int k = 1; k < queueTimes.Length; k++)
            {
                if (queueTimes[k] != null && (lastTime == null || queueTimes[k] < lastTime))
                {
                    minIndex = k;
                    lastTime = queueTimes[k];
                }
            }

            return orders[minIndex];
        }

        /// <summary>
        /// Percentage of the current unit already built: 15 s left of a 60 s build gives
        /// 100*(1-0.25) = 75. With no unit running, the time left is zero and the result is 100.
        /// </summary>
        public int GetFirstUnitProgress(TroopsOrder order)
        {
            var leftTime = GetFirstUnitTimeLeft(order);
            var buildTime = GetFirstUnitBuildTime(order);

            return (int)(100 * (1.0 - leftTime.TotalSeconds/buildTime.TotalSeconds));
        }

        /// <summary>
        /// Zero when no unit is under construction.
        /// </summary>
        public TimeSpan GetFirstUnitTimeLeft(TroopsOrder order)
        {
            return TimeSpan.FromSeconds(order.ConstructionInfo.LeftTime != null
                ? order.ConstructionInfo.LeftTime.Value.TotalSeconds
                : 0);
        }

        public TimeSpan GetFirstUnitBuildTime(TroopsOrder order)
        {
            var constructionTicks = ConstructionData.GetConstructionTicks(order);
            var buildTime = TimeSpan.FromTicks(constructionTicks).TotalSeconds;

            return TimeSpan.FromSeconds(buildTime);
        }

        /// <summary>
        /// Works back to when the order started, from the finished units plus the elapsed part of
        /// the current unit. For example, 10 total and 6 pending at 60 s per unit with 20 s left
        /// give 4*60+40 = 280 s before the normalized current time. Returns null unless a unit is
        /// under construction.
        /// </summary>
        public DateTime? GetOrderTotalStartTime(TroopsOrder order)
        {
            if (order == null || order.ConstructionInfo.LeftTime == null)
                return null;

            var sot = StaticData.GetObjectType(order.TypeId);
            if (sot == null)
                return null;

            long constructionTicks = ConstructionData.GetConstructionTicks(order);
            double construcionSeconds = TimeSpan.FromTicks(constructionTicks).TotalSeconds;

            long fullCount = order.TotalCount - order.PendingCount;

            double firstOrderLeftTime = construcionSeconds - order.ConstructionInfo.LeftTime.Value.TotalSeconds;

            return UserReadContext.Current.Normalization.Time
                   - TimeSpan.FromSeconds(fullCount*construcionSeconds + firstOrderLeftTime);
        }

        /// <summary>
        /// Combines the start and end estimates into a percentage for the whole order. In the same
        /// example, 320 s remain of 600 s in total, giving 100*(1-320/600), which truncates to 46.
        /// Returns null whenever either estimate is null.
        /// </summary>
        public int? GetOrderTotalProgress(TroopsOrder order)
        {
            if (order == null)
                return null;

            var time = UserReadContext.Current.Normalization.Time;
            var startTime = GetOrderTotalStartTime(order);
            DateTime? endTime = null;
            var totalTimeLeft = GetOrderTotalTimeLeft(order);
            if (totalTimeLeft != null)
                endTime = time + totalTimeLeft;

            if (endTime == null || startTime == null)
                return null;
            
            var timeLeftSeconds = (endTime.Value - time).TotalSeconds;
            var startToEndSeconds = (endTime.Value - startTime.Value).TotalSeconds;
            return (int)(100*(1.0 - timeLeftSeconds/startToEndSeconds));
        }

        /// <summary>
        /// Adds up the remaining time of each order in the queue and skips orders whose time cannot
        /// be computed; an empty queue gives zero.
        /// </summary>
        public TimeSpan GetGroupQueueTime(TroopsQueueTypeId troopsQueueType)
        {
            var result = new TimeSpan();
            var orders = GetOrders(troopsQueueType);
            foreach (var order in orders)
            {
                var orderTime = GetOrderTotalTimeLeft(order);
                if (orderTime != null)
                    result += orderTime.Value;
            }
            return result;
        }
    }

    public class TroopsFactoryWrapper : TroopsFactoryWrapperReadOnly
    {
        /// <summary>
        /// Exposes the live list itself and hides the base's read-only Orders property.
        /// </summary>
        public List<TroopsOrder> Orders
        {
            get { return Factory.Orders; }
        }

        public TroopsFactoryWrapper(User user)
            : base(user)
        {}

        /// <summary>
        /// First tops up the queue's newest order, if it has the same type and is below the cap,
        /// then appends new orders of at most the cap each. For example, with a cap of 25, a last
        /// order of the same type holding 20 and a request of 40, the last order gets 5 and new
        /// orders of 25 and 10 follow. Only when the queue was empty does the first new order get
        /// its acceleration updated and its construction period started, with firstOrderAdded set
        /// to true. A count of zero or less adds nothing.
        /// </summary>
        public void AddOrder(UserEditContext cx, SceneObjectType sot, long count, DateTime time, out bool firstOrderAdded)
        {
            var maxOrderSize = GetMaxOrderSize(sot);
            var typeQueueType = sot.TroopsInfo.TroopsQueueType;
            firstOrderAdded = false;

            if (typeQueueType == TroopsQueueTypeId.None)
                throw new ClientLogicException("Unable to build non constructable troops");

            while (count > 0)
            {
                var lastOrder = GetLastOrder(sot.TroopsInfo.TroopsQueueType);

                if (lastOrder != null && lastOrder.TypeId == sot.Id && lastOrder.TotalCount < maxOrderSize)
                {
                    var addToLast = Math.Min(maxOrderSize - lastOrder.TotalCount, count);
                    lastOrder.TotalCount += addToLast;
                    lastOrder.PendingCount += addToLast;
                    OnTroopsOrderChanged.Enqueue(lastOrder);
                    count -= addToLast;
                }
                else
                {
                    var countToBuild = Math.Min(maxOrderSize, count);
                    // Ids come from a per-factory counter that is incremented before use, so each
                    // new id is one past the stored value.
                    var order = new TroopsOrder(++Factory.NextOrderId, sot.Id, countToBuild);

                    if (lastOrder == null)
                    {
                        cx.ConstructionData.UpdateTroopsAcceleration(cx, sot.Id);
                        cx.ConstructionData.SetConstructionPeriod(order, time, 0, false);
                        firstOrderAdded = true;
                    }
                    Factory.Orders.Add(order);
                    OnTroopsOrderChanged.Enqueue(order);
                    count -= countToBuild;
                }
            }
        }

        /// <summary>
        /// Takes pending units off the queue's newest order and moves to earlier orders as each one
        /// empties. At most PendingCount is removed per order, so built units stay. It throws if
        /// the newest order has a different type. It stops when the queue is empty or when an order
        /// has no pending units left.
        /// </summary>
        public void RemoveOrder(SceneObjectType sot, long count)
        {
            while (count > 0)
            {
                var order = GetLastOrder(sot.TroopsInfo.TroopsQueueType);

                if (order != null)
                {
                    var removeCount = Math.Min(order.PendingCount, count);

                    if (order.TypeId == sot.Id)
                    {
                        order.TotalCount -= removeCount;
                        // Pending units are reduced by the same amount; units already built are
                        // never removed.
                        order.PendingCount -= removeCount;
                    }
                    else
                    {
                        throw new ClientLogicException("Can't remove order from factory /r/n Troops type id = {0} /r/n Count = {1}",
                            sot.Id,
                            count);
                    }

                    if (removeCount <= 0)
                        break;

                    // An order with no pending units left is dropped even if some of its units
                    // were already built.
                    if (order.PendingCount == 0)
                        Factory.Orders.Remove(order);

                    // Raised even after removal, so listeners see an order with no pending units.
                    OnTroopsOrderChanged.Enqueue(order);

                    count -= removeCount;
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Wraps the finished units in a Troops payload and routes it. If the sector has an
        /// auto-hide effect for the unit's group and the unit's kind is not in the not-auto-hide
        /// list, the units merge into the in-bunker unit; otherwise they join the user's troops.
        /// Stats and troop quests are updated in both cases.
        /// </summary>
        public void AddBuiltTroops(UserEditContext user, SceneObjectType sot, long builtCount)
        {
            var troops = new Troops(sot.Id, builtCount);

            var kinds = user.Sector.TroopsKindIdsNotAutoHide;
            var autoHideEnabled = user.Sector.HasAutoHideEffect(sot.TroopsInfo.GroupId) &&
                                 (kinds == null || !kinds.Contains(sot.TroopsInfo.KindId));
            if (autoHideEnabled)
            {
                var unit = user.Units.FindOrCreateInBunkerUnit();
                unit.MergeTroopsPayload(troops);
            }
            else
            {
                user.Troops.AddTroops(troops);
            }

            user.Stats.TroopsBuilt(sot, builtCount);
            QuestCompletionByTroops.TryComplete(user, (TroopsTypeId)sot.Id, builtCount);
        }

        /// <summary>
        /// The queue's notification is cancelled before anything else, so a queue with under 1000
        /// ticks (0.1 ms) left ends up with none. Otherwise a notification is scheduled at
        /// normalization time plus GetGroupQueueTime.
        /// </summary>
        public void RefreshTroopsFinishedNtf(TroopsQueueTypeId troopsQueueType)
        {
            AppModel.LocalNotifications.CancelTroops(troopsQueueType);


            var queueTime = GetGroupQueueTime(troopsQueueType);
            if (queueTime.Ticks < 1000)
                return;
            
            AppModel.LocalNotifications.ScheduleTroops(troopsQueueType, GameData.NormalizationTime + queueTime);
        }
    }
}
