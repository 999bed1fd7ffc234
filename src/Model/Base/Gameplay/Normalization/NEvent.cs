/*
 * Moves a user's resources forward over an interval at hourly rates that include troop resources.
 * Each step runs until CalculateZeroHour reports that the balance runs out, or until the interval
 * ends. When the balance is exhausted, troops are disbanded one type at a time in die-priority
 * order. Each removal pays a compensation and takes the troop's level-1 money out of both hourly
 * rates. Mined totals then go to the threshold, stats and cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Troops;

namespace Assets.Model.Base.Gameplay.Normalization
{
    public class NEvent : NEventBase
    {
        public NEvent(DateTime time) : base(time)
        {
        }

        protected override void NormalizeResources(UserEditContext user, DateTime fromTime, DateTime toTime)
        {
            var ss = CalculateSectorResources(user, toTime, AppModel.Settings.Features.LocalStorage.Enabled);
            var troopsRes = CalculateTroopsResources(user);
            // Both hourly rates get the troop resources, and both are reduced together when troops
            // are removed below.
            ss.RealPerHour.Add(troopsRes);
            ss.RealPerHourWithoutStorage.Add(troopsRes);
            var troops = user.Troops.Get();
            var total = (toTime - fromTime).TotalHours;
            // Built on the first exhaustion only, then kept in step with the counts by dropping a
            // type once none remain.
            List<SceneObjectType> troopsTypes = null;
            var totalComps = new Resources();

            while (total > 0)
            {
                // At zero or below, troops are removed; sec then stays non-positive, so the next
                // pass recomputes the zero hour at the reduced rate.
                var ZeroHour = CalculateZeroHour(user.Resources, ss);
                if (ZeroHour <= 0)
                {
                    if (troopsTypes == null)
                        troopsTypes = GetTroopsTypes(user);
                    if (troopsTypes.Count == 0)
                    {
                        // With no troops to disband, the rest of the interval runs in one step.
                        ZeroHour = double.MaxValue;
                    }
                    else
                    {
                        var sot = troopsTypes[0]; // Всегда выбираем отряд с наименьшим приоритетом смерти
                        var saleables = sot.TroopsInfo.GetLevelInfo(1);
                        var comp = CalculateTroopsCompensation(sot);
                        // Example: money -250 with compensation 100 gives ceil(2.5) = 3 removals.
                        // Compensation below 1 makes it remove the whole type through the cap
                        // below.
                        long deleteCount = (int)comp.Money == 0 ? long.MaxValue : (long)Math.Ceiling(-user.Resources.Raw.Money / comp.Money);
                        // Zero money still removes one troop so the loop advances.
                        if (deleteCount == 0) deleteCount = 1;
                        if (deleteCount > troops.CountByType[sot.Id]) deleteCount = troops.CountByType[sot.Id];
                        troops.CountByType[sot.Id] -= deleteCount;
                        if (troops.CountByType[sot.Id] == 0)
                        {
                            troops.CountByType.Remove(sot.Id);
                            troopsTypes.RemoveAt(0);
                        }
                        user.Troops.OnTroopsChanged.Enqueue(troops);
                        comp.Scale(deleteCount);
                        user.Resources.Add(comp);
                        ss.RealPerHour.Money -= deleteCount*saleables.Resources.Money;
                        ss.RealPerHourWithoutStorage.Money -= deleteCount * saleables.Resources.Money; // это несколько double, использование long приведет к погрешностям
                    }
                }
                // Subtracting ZeroHour rather than sec can make total negative, which also ends
                // the loop.
                double sec = ZeroHour < total ? ZeroHour : total;
                if (sec > 0.0)
                {
                    UpdateLocalStorages(ss, sec, totalComps);
                    var acc = Resources.Scale(ss.RealPerHour, sec);
                    user.Resources.Add(acc);
                    // Clamped after being applied, so negative money is not counted in the mined
                    // totals.
                    if (acc.Money < 0) acc.Money = 0;
                    totalComps.Add(acc);
                    total -= ZeroHour;
                }
            }

            ApplyThreshold(user.Resources, ss, totalComps);
            user.Stats.MinedResources(totalComps);
            user.Resources.Cache(ss, troopsRes);
        }

        /// <summary>
        /// Leaves out CyborgUnit1 and HeroUnit1 and sorts ascending by DiePriority, so index 0 dies
        /// first.
        /// </summary>
        private static List<SceneObjectType> GetTroopsTypes(UserReadContext user)
        {
            var troopsTypes =
                user.Troops.Get().CountByType.Keys
                    .Where(sotId => sotId != (int)TroopsTypeId.CyborgUnit1 && sotId != (int)TroopsTypeId.HeroUnit1)
                    .Select(StaticData.GetObjectType).OrderBy(sot => sot.TroopsInfo.DiePriority).ToList();
            return troopsTypes;
        }

        /// <summary>
        /// Uses the saleable compensation money if positive, otherwise half the price, built from
        /// the biochip price when biochips are priced. Gold is dropped, and if the whole-money part
        /// is zero it falls back to minus the level-1 money.
        /// </summary>
        private static Resources CalculateTroopsCompensation(SceneObjectType sot)
        {
            var saleables = StaticData.GetTroopsSaleableLevelInfo(sot);
            var comp = saleables.CompensationMoney > 0 ? Resources.FromMoney(saleables.CompensationMoney) : Resources.Scale(saleables.Price.Biochips > 0 ? new Resources(0, saleables.Price.Biochips, saleables.Price.Biochips, saleables.Price.Biochips, 0, 0, 0) : saleables.Price, 0.5);
            comp.GoldMoney = 0;
            if ((int)comp.Money == 0)
                comp.Money = -sot.TroopsInfo.GetLevelInfo(1).Resources.Money;
            return comp;
        }
    }
}
