/*
 * Tracks pending troop production orders and the next order id within the user's update and
 * normalization flow. Update takes another snapshot's id and orders, merges the order list, queues
 * each changed order on the user's factory, then refreshes the finished notification per affected
 * queue type. GetNextEvent wraps an order already finished by the given time in a troops-finished
 * event stamped with that order's time.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Json;
using Json.Converters;
using Assets.Model.Base.Gameplay.Normalization;

namespace Assets.Model.Base.Gameplay.Troops
{
    public class TroopsFactory : INormalizable, IUpdatable<TroopsFactory>
    {
        [JsonAttribute("i")]
        public long NextOrderId = 0;
        [JsonAttribute("o")]
        public List<TroopsOrder> Orders = new List<TroopsOrder>();

        public void Update(UserEditContext user, TroopsFactory other)
        {
            NextOrderId = other.NextOrderId;
            // The set removes duplicate queue types, so each refresh runs once even when several
            // orders in one queue changed.
            HashSet<TroopsQueueTypeId> changedGroups = new HashSet<TroopsQueueTypeId>();
            UpdatableUtils.Update(user,
                ref Orders, other.Orders,
                (firstOrder, secondOrder) => firstOrder.Id == secondOrder.Id && firstOrder.TroopsQueueType == secondOrder.TroopsQueueType,
                (u, order) => { changedGroups.Add(order.TroopsQueueType); u.Troops.Factory.OnTroopsOrderChanged.Enqueue(order); },
                (u, order) => { changedGroups.Add(order.TroopsQueueType); u.Troops.Factory.OnTroopsOrderChanged.Enqueue(order); }
                );
            foreach (TroopsQueueTypeId type in changedGroups)
            {
                user.Troops.Factory.RefreshTroopsFinishedNtf(type);
            }
        }

        public int CalcHash()
        {
            // Multiplication binds before XOR, so this is (id hash × 397) ^ orders hash; a null
            // list contributes 0.
            return NextOrderId.GetHashCode() * 397 ^ (Orders != null ? UpdatableUtils.CalcHash(Orders, o => o.CalcHash()) : 0);
        }

        public INEvent GetNextEvent(UserEditContext user, DateTime time)
        {
            var nextOrder = GetNextFinishedOrder(ref time);
            if (nextOrder != null)
                return new NEventTroopsFinished(nextOrder, time);

            return null;
        }

        [CanBeNull]
        private TroopsOrder GetNextFinishedOrder(ref DateTime time)
        {
            TroopsOrder result = null;
            foreach (var order in Orders)
            {
                var orderTime = order.BoostNormalizationTime ?? order.ConstructionInfo.ConstructionFinishTime;
                if (orderTime == null || (orderTime != null && orderTime.Value > time)) continue;
                result = order;
                time = orderTime.Value;
            }

            return result;
        }
    }
}
