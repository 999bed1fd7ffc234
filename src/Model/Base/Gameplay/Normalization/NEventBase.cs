/*
 * Brings a user's state forward from the time of the previous normalization to the time of a timed
 * event. Process runs in a fixed order: it moves the event time up so it is never before fromTime,
 * then runs a subclass pre-hook, regenerates hero energy, lets the subclass normalize resources,
 * and runs a post-hook, all over the same interval. The static helpers work out hourly sector
 * income and storage limits from buildings, mining effects and a factor based on the last sign-in.
 * They also work out troop money upkeep. The protected helpers let subclasses clip mined amounts
 * at storage limits, find when money runs out and fill local storages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjects.Info;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.EntityEffects;
using Assets.Model.Base.Gameplay.EntityEffects.Data;
using Assets.Model.Base.Gameplay.Hero;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Users;
using Json;
using Assets.Model.Base.Gameplay.Units;

namespace Assets.Model.Base.Gameplay.Normalization
{
    /// <summary>
    /// Subclasses supply NormalizeResources and may override the hooks; the base class fixes the
    /// call order in Process.
    /// </summary>
    public abstract class NEventBase : INEvent
    {
        protected static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        protected NEventBase(DateTime time)
        {
            Time = time;
        }

        /// <summary>
        /// Only NormalizeTime changes this after construction, and only by moving it later.
        /// </summary>
        public DateTime Time { get; private set; }

        public void Process(UserEditContext user, DateTime fromTime)
        {
            // Must run first, because the energy and resource steps use Time as the end of the
            // interval; otherwise an event older than fromTime would give a negative interval.
            NormalizeTime(user, fromTime);
            PreProcess(user, fromTime);
            // Energy and resources both use the interval [fromTime, Time] after Time has been
            // adjusted.
            NormalizeEnergy(user, fromTime, Time);
            NormalizeResources(user, fromTime, Time);
            PostProcess(user, fromTime);
        }

        protected virtual void PreProcess(UserEditContext user, DateTime fromTime){}
        protected virtual void PostProcess(UserEditContext user, DateTime fromTime){}

        protected abstract void NormalizeResources(UserEditContext user, DateTime fromTime, DateTime toTime);

        protected void NormalizeTime(UserEditContext user, DateTime fromTime)
        {
            // When the event is older than the user's normalization time, the warning is logged
            // and Time is moved up to fromTime, so the interval becomes zero long instead of
            // negative.
            if (fromTime > Time)
            {
                Log.WarnFormat("Normalization event is processed with time less than current user's normalization time:\r\n" +
                               "{0} < {1}\r\n\t{2}'\r\n\t{3} {4}",
                    Time, fromTime, user.Id, GetType().Name, JsonMain.ToJsonStr(this, false));
                Time = fromTime;
            }
        }

        private static void NormalizeEnergy(UserEditContext user, DateTime fromTime, DateTime toTime)
        {
            // No energy is added without static hero data, without hero data, or while the hero is
            // dead.
            if (StaticData.Current.HeroData == null || user.Hero.HeroData == null ||
                user.Hero.State == HeroState.Dead)
            {
                return;
            }

            var timeSpan = (toTime - fromTime).TotalHours;

            var energyLevelInfo = StaticData.Current.HeroData.GetHeroLevelInfo(user.Hero.Level);

            // Room left is capacity times (1 + bonus percent / 100) minus current energy; for
            // example, a limit of 100 with a 20% bonus gives 120, so 90 energy leaves 30.
            var energyLeft = energyLevelInfo.EnergyCapacityLimit *
                             (1 +
                              user.EntityEffects.GetSectorStat(EntityStatKindId.HeroEnergyCapacityLimit)
                                  .BonusValueActiveEffects/100) - user.Hero.Energy;
            // The hero is already at or above capacity, so nothing is added.
            if (energyLeft < 0.0001)
            {
                return;
            }

            var regenerationValueInHour = energyLevelInfo.EnergyRegenerationValue +
                                          user.EntityEffects.GetSectorStat(EntityStatKindId.HeroEnergyRegeneration)
                                              .BonusValueActiveEffects;

            // Regeneration per hour times hours, capped at the room left; for example, 10/h over
            // 4.5 h gives 45, which is capped to 30.
            var energy = Math.Min(energyLeft, regenerationValueInHour*timeSpan);

            user.Hero.AddEnergy(energy, user.EntityEffects, false);
        }

        /// <summary>
        /// Builds the sector's limits and hourly rates. BuildingsMining is the raw building output.
        /// RealPerHourWithoutStorage and RealPerHour are net accelerated and degraded output,
        /// including negative values. MiningPerHour keeps only the positive parts less any
        /// local-storage share. LocalStorageBuildings is null unless includeLocalStorage is true.
        /// </summary>
        public static SectorResources CalculateSectorResources(UserReadContext user, DateTime time,
            bool includeLocalStorage = false)
        {
            var result = new SectorResources
            {
                Limit = new Resources(),
                MiningPerHour = new Resources(),
                RealPerHour = new Resources(),
                LocalStorageBuildings = includeLocalStorage ? new List<LocalStorageBuilding>() : null,
                RealPerHourWithoutStorage = new Resources(),
                BuildingsMining = new Resources()
            };

            var degradationCoefficient = GetMiningDegradationKoeff(user, time);

            // The multipliers start at 1 and the effect percentages, already divided by 100, are
            // added to them; a 25% bonus gives 1.25.
            var accelerate = Resources.FromTUMS(1, 1, 1, 1);
            accelerate.Add(GetResourcesAcceleration(user));

            // First pass: storage limits are summed over active buildings that are not broken; a
            // building with no BuildingInfo counts as not broken.
            foreach (var info in
                user.Sector.GetActiveBuildings()
                    .Where(so => so.BuildingInfo == null || !so.BuildingInfo.Broken)
                    .Select(so => so.Type.BuildingInfo.GetLevelInfo<BuildingLevelInfo>(so.Level)))
            {
                if (info.StorageLimit != null)
                {
                    result.Limit.Add(info.StorageLimit);
                }
            }

            foreach (var so in user.Sector.GetActiveBuildings().Where(so => so.BuildingInfo == null || !so.BuildingInfo.Broken))
            {
                var info = so.Type.BuildingInfo.GetLevelInfo<BuildingLevelInfo>(so.Level);
                if (info.Resources == null)
                {
                    continue;
                }

                result.BuildingsMining.Add(info.Resources);

                // Degradation is applied to uranium, titanite and silver only; money keeps its
                // accelerated value.
                var r = Resources.Accelerate(info.Resources, accelerate);
                r.Uranium *= degradationCoefficient;
                r.Titanite *= degradationCoefficient;
                r.Silver *= degradationCoefficient;

                // Only positive amounts count as mining, so upkeep does not lower MiningPerHour.
                var minedResource = GetMiningParts(r);

                result.RealPerHourWithoutStorage.Add(r);

                // A LocalStorageFactor share of the building's mining goes to its local storage,
                // and the rest stays in MiningPerHour; with a factor of 0.3, 100 mined per hour
                // splits into 30 and 70.
                if (includeLocalStorage && info.LocalStorageLimit != null)
                {
                    result.LocalStorageBuildings.Add(new LocalStorageBuilding(so, Resources.Scale(minedResource,
                        AppModel.Settings.Features.LocalStorage.LocalStorageFactor), info.LocalStorageLimit));
                    minedResource.Scale(1 - AppModel.Settings.Features.LocalStorage.LocalStorageFactor);
                    r.ThresholdMax(minedResource);
                }

                result.MiningPerHour.Add(minedResource);
                result.RealPerHour.Add(r);
            }

            // While degraded, a resource that fell below MinDegradationMiningValue is raised to
            // that floor if the value before degradation reached it. The same delta is added to
            // RealPerHour; for example, with a factor of 0.5, a floor of 10 and 8 mined, 8/0.5=16
            // ≥ 10, so mining becomes 10 and the real rate gains 2.
            if (degradationCoefficient < 1)
            {
                var underflowThreshold = StaticData.Current.MinDegradationMiningValue;
                if (result.MiningPerHour.Uranium < underflowThreshold && result.MiningPerHour.Uranium / degradationCoefficient >= underflowThreshold)
                {
                    var delta = underflowThreshold - result.MiningPerHour.Uranium;
                    result.MiningPerHour.Uranium = underflowThreshold;
                    result.RealPerHour.Uranium += delta;
                }
                if (result.MiningPerHour.Titanite < underflowThreshold && result.MiningPerHour.Titanite / degradationCoefficient >= underflowThreshold)
                {
                    var delta = underflowThreshold - result.MiningPerHour.Titanite;
                    result.MiningPerHour.Titanite = underflowThreshold;
                    result.RealPerHour.Titanite += delta;
                }
                if (result.MiningPerHour.Silver < underflowThreshold && result.MiningPerHour.Silver / degradationCoefficient >= underflowThreshold)
                {
                    var delta = underflowThreshold - result.MiningPerHour.Silver;
                    result.MiningPerHour.Silver = underflowThreshold;
                    result.RealPerHour.Silver += delta;
                }

                // Only at the lowest factor, 0.25, are rates also capped at
                // MaxDegradationMiningValue, with the excess taken off RealPerHour as well.
                if (Math.Abs(degradationCoefficient - 0.25) < 0.0001)
                {
                    var overflowThreshold = StaticData.Current.MaxDegradationMiningValue;
                    if (result.MiningPerHour.Uranium > overflowThreshold)
                    {
                        var delta = result.MiningPerHour.Uranium - overflowThreshold;
                        result.MiningPerHour.Uranium = overflowThreshold;
                        result.RealPerHour.Uranium -= delta;
                    }
                    if (result.MiningPerHour.Titanite > overflowThreshold)
                    {
                        var delta = result.MiningPerHour.Titanite - overflowThreshold;
                        result.MiningPerHour.Titanite = overflowThreshold;
                        result.RealPerHour.Titanite -= delta;
                    }
                    if (result.MiningPerHour.Silver > overflowThreshold)
                    {
                        var delta = result.MiningPerHour.Silver - overflowThreshold;
                        result.MiningPerHour.Silver = overflowThreshold;
                        result.RealPerHour.Silver -= delta;
                    }
                }
            }

            // Any basic resource with no storage limit from buildings gets a default of 1000
            // before the extra storage is added.
            if (Math.Abs(result.Limit.Uranium) <= 0.0001)
                result.Limit.Uranium = 1000;

            if (Math.Abs(result.Limit.Titanite) <= 0.0001)
                result.Limit.Titanite = 1000;

            if (Math.Abs(result.Limit.Money) <= 0.0001)
                result.Limit.Money = 1000;

            if (Math.Abs(result.Limit.Biochips) <= 0.0001)
                result.Limit.Biochips = 1000;

            if (Math.Abs(result.Limit.Silver) <= 0.0001)
                result.Limit.Silver = 1000;

            var additional = StaticData.Current.AdditionalStorage;
            result.Limit.Uranium += additional;
            result.Limit.Titanite += additional;
            result.Limit.Money += additional;
            result.Limit.Biochips += additional;
            result.Limit.Silver += additional;
            // Gold money and black crystals have no storage limit.
            result.Limit.GoldMoney = double.MaxValue;
            result.Limit.BlackCrystals = double.MaxValue;

            // The alliance storage-capacity stat is a percentage that scales the whole Limit; 10
            // gives a factor of 1.1.
            if (user.Alliance.UserInAlliance)
            {
                var scale = user.Alliance.GetStatModifier(EntityStatKindId.SectorStorageCapacity);
                if (scale != 0)
                {
                    result.Limit.Scale((1 + scale / 100));
                }
            }
            return result;
        }

        private static Resources GetConsumptionParts(Resources r)
        {
            var silver = r.Silver < 0 ? r.Silver : 0;
            return new Resources(0, r.Money < 0 ? r.Money : 0, r.Uranium < 0 ? r.Uranium : 0,
                r.Titanite < 0 ? r.Titanite : 0, 0, 0, silver);
        }

        /// <summary>
        /// Keeps the positive money, uranium, titanite and silver amounts; every other slot is
        /// zero.
        /// </summary>
        private static Resources GetMiningParts(Resources r)
        {
            var silver = r.Silver > 0 ? r.Silver : 0;
            return new Resources(0, r.Money > 0 ? r.Money : 0, r.Uranium > 0 ? r.Uranium : 0,
                r.Titanite > 0 ? r.Titanite : 0, 0, 0, silver);
        }

        private static double GetMiningDegradationKoeff(UserReadContext user, DateTime dateTime)
        {
            // Days are counted between calendar dates, not elapsed hours: a sign-in at 23:00 on
            // day 1 and a time of 00:30 on day 4 give 3 days, so the factor is 0.75. Up to 2 days
            // (or a negative count) gives 1, 4 days gives 0.5, and 5 or more gives 0.25.
            var days = (int)(dateTime.Date - user.Stats.LastSignInTime.Date).TotalDays;

            if (days <= 2)
            {
                return 1;
            }
            if (days == 3)
            {
                return 0.75d;
            }
            if (days == 4)
            {
                return 0.5d;
            }
            return 0.25;
        }

        /// <summary>
        /// Collects every troop the user pays for: troops at home, troops and hero-squad troops in
        /// the user's own units, and the user's support troops inside other players' units. Units
        /// with no payload, or with a pending departure back, are skipped.
        /// </summary>
        public static Resources CalculateTroopsResources(UserReadContext user)
        {
            var troops = new Troops.Troops();
            troops.AddTroops(user.Troops.Get());
            foreach (var unit in user.Units.Get())
            {
                if (unit.TroopsPayload == null || unit.StatePendingDepartureBack != null)
                    continue;

                if (unit.OwnerUserId == user.Id)
                {
                    if (unit.TroopsPayload.Troops != null)
                        troops.AddTroops(unit.TroopsPayload.Troops);
                    if (!unit.TroopsPayload.HeroSquadIsNullOrEmpty)
                        troops.AddTroops(unit.TroopsPayload.HeroSquad.Troops);
                    continue;
                }

                var support = unit.TroopsPayload.GetSupportTroops(user.Id);
                if (support != null)
                {
                    troops.AddTroops(support.Troops);
                }
            }
            return CalculateTroopsResources(user, troops);
        }

        public static Resources CalculateTroopsResources(UserReadContext user, Troops.Troops troops)
        {
            var r = CalculateTroopsConsumption(user, troops);

            // When the result is neither negative by IsNegative nor below zero in money, an empty
            // Resources is returned in its place.
            if (!r.IsNegative() && r.Money >= 0)
            {
                r = new Resources();
            }
            return r;
        }

        public static Resources CalculateTroopsConsumption(UserReadContext user, Troops.Troops troops)
        {
            var consumption = new Resources();
            foreach (var pair in troops.CountByType)
            {
                // The consumption stat for each troop type is multiplied by the count and booked
                // as negative money; a stat of 2 with 50 troops gives -100 money. Values near zero
                // are skipped.
                var troopConsumption = user.EntityEffects.GetTroopStat(pair.Key, EntityStatKindId.TroopsConsumption, false).GetValue(true);
                if (Math.Abs(troopConsumption) > 0.0001)
                {
                    consumption.Add(Resources.FromMoney(-troopConsumption*pair.Value));
                }
            }
            return consumption;
        }

        private static Resources GetResourcesAcceleration(UserReadContext user)
        {
            // Sums active effect values for each mining stat and divides by 100; uranium effects
            // of 10 and 15 give 0.25, which is added to the base of 1.
            var resourcesStatMoneyAdditive = user.EntityEffects.GetFilteredStats(
                new[]
                {
                    EntityStatKindId.SectorMiningMoney,
                    EntityStatKindId.SectorMiningUranium,
                    EntityStatKindId.SectorMiningTitanite,
                    EntityStatKindId.SectorMiningSilver
                }, EntityEffectsManager.StatEffectsByActivation.Active);

            return new Resources(
                0,
                resourcesStatMoneyAdditive
                    .Where(effect => effect.Key.Key == EntityStatKindId.SectorMiningMoney)
                    .Sum(effect => effect.Value.AppliedEffects.Sum(entityStatEffect => entityStatEffect.Value)) / 100,
                resourcesStatMoneyAdditive
                    .Where(effect => effect.Key.Key == EntityStatKindId.SectorMiningUranium)
                    .Sum(effect => effect.Value.AppliedEffects.Sum(entityStatEffect => entityStatEffect.Value)) / 100,
                resourcesStatMoneyAdditive
                    .Where(effect => effect.Key.Key == EntityStatKindId.SectorMiningTitanite)
                    .Sum(effect => effect.Value.AppliedEffects.Sum(entityStatEffect => entityStatEffect.Value)) / 100,
                0,
                0,
                resourcesStatMoneyAdditive
                    .Where(effect => effect.Key.Key == EntityStatKindId.SectorMiningSilver)
                    .Sum(effect => effect.Value.AppliedEffects.Sum(entityStatEffect => entityStatEffect.Value)) / 100);
        }

        /// <summary>
        /// Clamps the stored resources to Limit. When the value returned by Threshold holds more
        /// than Raw, the positive differences for each resource are taken off minedResources, so
        /// mined amounts reflect only what was kept.
        /// </summary>
        protected static void ApplyThreshold(ResourceWrapper resources, SectorResources sectorResources, Resources minedResources)
        {
            var exceeds = resources.Threshold(sectorResources.Limit);
            if (exceeds.Capacity() > resources.Raw.Capacity())
            {
                exceeds.Substract(resources.Raw);
                if (exceeds.Money > 0)
                {
                    minedResources.Money -= exceeds.Money;
                }
                if (exceeds.Uranium > 0)
                {
                    minedResources.Uranium -= exceeds.Uranium;
                }
                if (exceeds.Titanite > 0)
                {
                    minedResources.Titanite -= exceeds.Titanite;
                }
                if (exceeds.Silver > 0)
                {
                    minedResources.Silver -= exceeds.Silver;
                }
            }

            // Each building's local storage is clamped between an empty Resources and its own
            // limit, and the amount cut away is taken off minedResources. LocalStorageBuildings
            // must not be null here, so sectorResources has to be built with includeLocalStorage
            // set.
            if (AppModel.Settings.Features.LocalStorage.Enabled)
            {
                foreach (var localStorageBuilding in sectorResources.LocalStorageBuildings)
                {
                    var localStorage = localStorageBuilding.Building.BuildingInfo.LocalStorage;
                    var original = localStorage.Clone();

                    localStorage.Threshold(new Resources(), localStorageBuilding.Limit);

                    if (original.Capacity() > localStorage.Capacity())
                    {
                        original.Substract(localStorage);
                        if (original.Money > 0)
                        {
                            minedResources.Money -= original.Money;
                        }
                        if (original.Uranium > 0)
                        {
                            minedResources.Uranium -= original.Uranium;
                        }
                        if (original.Titanite > 0)
                        {
                            minedResources.Titanite -= original.Titanite;
                        }
                        if (original.Silver > 0)
                        {
                            minedResources.Silver -= original.Silver;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hours until money reaches zero at the net hourly rate: 500 money at -50/h gives 10. A
        /// rate of zero or more gives double.MaxValue, and no money gives 0.
        /// </summary>
        protected static double CalculateZeroHour(ResourceWrapper resources, SectorResources sectorResources)
        {
            var zeroHour = 0D;
            if (resources.Raw.Money > 0)
            {
                zeroHour = sectorResources.RealPerHour.Money >= 0
                    ? double.MaxValue
                    : resources.Raw.Money/-sectorResources.RealPerHour.Money;
            }
            return zeroHour;
        }

        /// <summary>
        /// Adds each building's local-storage share, hourly rate times hours, to that building's
        /// storage (creating it if null) and to minedResources. Buildings without a limit are
        /// skipped.
        /// </summary>
        protected static void UpdateLocalStorages(SectorResources sectorResources, double hours,
            Resources minedResources)
        {
            if (!AppModel.Settings.Features.LocalStorage.Enabled)
                return;

            foreach (var localStorage in sectorResources.LocalStorageBuildings)
            {
                if (localStorage.Limit == null)
                {
                    continue;
                }

                var inc = Resources.Scale(localStorage.MiningPerHour, hours);
                var buildingObjInfo = localStorage.Building.BuildingInfo;
                if (buildingObjInfo.LocalStorage == null)
                {
                    buildingObjInfo.LocalStorage = new Resources();
                }
                buildingObjInfo.LocalStorage.Add(inc);
                minedResources.Add(inc);
            }
        }
    }
}
