/*
 * Produces troops when a troop order reaches its time. Without a boost, one troop is built, or all
 * pending troops when FinishAll is set, and the order's period is restarted. With a pending boost,
 * ProcessBoost spends the boost time across as many troops as it covers. Built troops go to the
 * factory. An emptied order is removed, and the next order in the same queue gets its construction
 * period started. Each path ends by refreshing the queue's finished notification and enqueueing
 * the order-changed event.
 */
using System;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Troops;

namespace Assets.Model.Base.Gameplay.Normalization
{
    public class NEventTroopsFinished : NEvent
    {
        private readonly TroopsOrder _order;

        public NEventTroopsFinished(TroopsOrder order, DateTime time)
			: base(time)
		{
            _order = order;
		}

        protected override void PostProcess(UserEditContext user, DateTime fromTime)
        {
			var type = StaticData.GetObjectType(_order.TypeId);
            if (_order.ConstructionInfo.InstantFinish)
            {
                _order.ConstructionInfo.InstantFinish = false;
            }

            long builtCount;
            // A set BoostNormalizationTime selects the boost path. It is cleared at once, so that
            // path is taken only for this event.
            if (_order.BoostNormalizationTime != null)
            {
                _order.BoostNormalizationTime = null;
                builtCount = ProcessBoost(user, fromTime);
                // The boost did not cover the current troop: its times were only shifted earlier,
                // so nothing is built and the order stays in place.
                if (builtCount == 0)
                {
                    user.Troops.Factory.RefreshTroopsFinishedNtf(_order.TroopsQueueType);
                    user.Troops.Factory.OnTroopsOrderChanged.Enqueue(_order);
                    return;
                }
            }
            else
            {
                // The period restarts from the event's Time before the count is reduced. If the
                // count reaches zero, the order is removed below anyway.
                user.ConstructionData.SetConstructionPeriod(_order, Time, 0, false);
                builtCount = _order.FinishAll ? _order.PendingCount : 1;
            }

            _order.PendingCount -= builtCount;
			user.Troops.Factory.AddBuiltTroops(user, type, builtCount);
            if (_order.PendingCount == 0)
            {
                user.Troops.Factory.Orders.Remove(_order);
                var nextOrder = user.Troops.Factory.GetFirstOrder(_order.TroopsQueueType);
                if (nextOrder != null)
                {
                    user.ConstructionData.SetConstructionPeriod(nextOrder, Time, 0, false);
                }
            }

            user.Troops.Factory.RefreshTroopsFinishedNtf(_order.TroopsQueueType);
            user.Troops.Factory.OnTroopsOrderChanged.Enqueue(_order);
        }

        private long ProcessBoost(UserEditContext user, DateTime fromTime)
        {
            var boostConstructionTicks = user.ConstructionData.GetBoostConstructionTicks(_order); // time of passage 1 troop with boost at the moment
            var boostConstructionTime = TimeSpan.FromTicks(boostConstructionTicks);
            var boostTime = _order.BoostTime.Value;
            _order.BoostTime = null;

            var finishTime = _order.ConstructionInfo.ConstructionFinishTime.Value - fromTime;
            // If the boost is shorter than the time left on the current troop, start and finish
            // both move earlier by the whole boost and nothing is built.
            if (boostTime < finishTime)
            {
                _order.ConstructionInfo.ConstructionFinishTime -= boostTime;
                _order.ConstructionInfo.ConstructionStartTime -= boostTime;
                return 0;
            }

            // Worked example: 5 pending, 10 min left on the current troop, 35 min of boost, 10 min
            // per troop. The first troop uses 10, leaving 25. The loop takes 10 twice, leaving 5,
            // so offset is 3. The next troop then finishes 5 min after fromTime.
            long offset = 1;
            boostTime -= finishTime;
            while (boostTime > boostConstructionTime && _order.PendingCount > offset)
            {
                offset++;
                boostTime -= boostConstructionTime;
            }
            
            // When every pending troop is covered, the leftover boost goes back into BoostTime and
            // the order's times are left as they are.
            if (_order.PendingCount == offset)
            {
                _order.BoostTime = boostTime;
                return offset;
            }

            // The finish is set to fromTime plus the unboosted remainder of the next troop, and
            // the start one troop duration before that. Both are rounded up to 1000-tick steps.
            _order.ConstructionInfo.ConstructionFinishTime = Normalizer.NormalizeTime(fromTime + (boostConstructionTime - boostTime));
            _order.ConstructionInfo.ConstructionStartTime = Normalizer.NormalizeTime(_order.ConstructionInfo.ConstructionFinishTime.Value - boostConstructionTime);
            return offset;
        }
    }
}
