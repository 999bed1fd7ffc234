/*
 * Holds a user's construction modifiers and uses them to compute and rescale timers. These
 * modifiers are acceleration percentages for buildings, research, troops, resource conversion and
 * crafting, plus caravan figures, resource mining boosts and several flags. UpdateAcceleration
 * recalculates the percentages from entity effects, buildings, technologies, items and alliance.
 * Unless it is called as instant, it first rescales the remaining time of in-progress buildings,
 * technologies, troop orders, the conversion job and the craft order from the old stored percent
 * to the new one, and only then stores the new values. Construction time queries divide clean
 * seconds, already scaled by daily events, by a coefficient of (100 + percent) / 100. Mining
 * boosts are kept in a list with at most one per type, and GetNextEvent reports the earliest
 * expired one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjects.Info;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.EntityEffects;
using Assets.Model.Base.Gameplay.EntityEffects.Data;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Normalization;
using Assets.Model.Base.Gameplay.Quests.DailyEvents.Data;
using Assets.Model.Base.Gameplay.ResourcesConversion.Data;
using Assets.Model.Base.Gameplay.Shop.BlackMarket.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Trading;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units.Payloads;
using Json;

namespace Assets.Model.Base.Gameplay.Users.Data
{
    public class ConstructionData : INormalizable, IUpdatable<ConstructionData>
    {
        private static readonly ILog Log = LogManager.GetLogger (MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Enqueued at the end of every UpdateAcceleration call, whether or not it was instant and
        /// whether or not any value changed.
        /// </summary>
        public readonly UserEvent UpdatedBuildingAcceleration = new UserEvent("ConstructionData.UpdatedBuildingAcceleration");

        [JsonAttribute("t")]
        public Dictionary<int, double> TroopsAcceleration; // percent

        [JsonAttribute("b")]
        public double BuildingAcceleration; // percent

        [JsonAttribute("r")]
        public double ResearchAcceleration; // percent

        [JsonAttribute(".rc")]
        public double ResourcesConversionAcceleration;

        [JsonAttribute(".co")]
        public double CraftAcceleration; // percent

        [JsonAttribute("j")]
        public Dictionary<int, double> TroopsQueueHoursLimit; // training time limit by hours for each kind of troops

        [JsonAttribute("q")]
        public int CaravanQuantity; // count

        [JsonAttribute("c")]
        public double CaravanCapacity; // resources

        [JsonAttribute("p")]
        public int CaravanCapacityPercent; // percent

        /// <summary>
        /// Caravan capacity percent bought at the black market; null until the first purchase.
        /// </summary>
        [JsonAttribute(".cb")]
        public int? CaravanCapacityPercentBoost; // percent

        [JsonAttribute("s")]
        public double CaravanSpeed; // tiles per hour

        [JsonAttribute("x")]
        public int CaravanSpeedPercent; // percent

        [JsonAttribute("a")]
        public int NumberOfAllies;

        [JsonAttribute("m")]
        public List<ResourceMiningBoost> ResourceMiningBoosts;

        [JsonAttribute("mr")]
        public bool ResourceMiningBoostAutoRenewal;

        [JsonAttribute("br")]
        public bool ResourceConsumptionBonusBoostAutoRenewal;

        [JsonAttribute("f")]
        public bool BuildTrooperFaster;

        [JsonAttribute("d")]
        public bool BuildDogFaster;

        [JsonAttribute("e")]
        public bool BuildReconFaster;

        [JsonAttribute("i")]
        public bool BuildRobotWithDiscount;

        [JsonAttribute("w")]
        public int ConstructionWorkersCount;

        [JsonAttribute("rr")]
        public int RegularResearchersCount;

        [JsonAttribute("y")]
        public int ActiveRepairingRobotsCount;

        [JsonAttribute("u")]
        public bool FreeTechnologiesResearched;

        /// <summary>
        /// Returns a boost-finished event for the earliest mining boost whose Until is at or before
        /// the given time, or null when none has expired. The event carries that boost's own Until,
        /// not the time passed in.
        /// </summary>
        public INEvent GetNextEvent(UserEditContext user, DateTime time)
        {
            var boost = GetNextFinishedMiningBoost(ref time);

            if (boost != null)
                return new NEventBoostFinished(boost, time);
            return null;
        }

        /// <summary>
        /// Because time is lowered to each match's Until, later boosts only match if they end even
        /// earlier. Example with limit T and boosts ending at T-7, T-10 and T-5: T-7 matches, then
        /// T-10 matches, and T-5 is skipped, so the result is T-10. On equal Until values, the
        /// later boost in the list wins.
        /// </summary>
        private ResourceMiningBoost GetNextFinishedMiningBoost(ref DateTime time)
        {
            ResourceMiningBoost res = null;
            foreach (var miningBoost in ResourceMiningBoosts)
            {
                var coreBoostTime = miningBoost.Until;
                if (coreBoostTime <= time)
                {
                    res = miningBoost;
                    time = coreBoostTime;
                }
            }
            return res;
        }

        /// <summary>
        /// Takes every field from other. The list and dictionaries are assigned by reference, so
        /// both instances share them afterwards. The mining-boost change notification is enqueued
        /// even when nothing differs.
        /// </summary>
        public void Update(UserEditContext user, ConstructionData other)
        {
            BuildingAcceleration = other.BuildingAcceleration;
            ResearchAcceleration = other.ResearchAcceleration;
            CraftAcceleration = other.CraftAcceleration;
            ResourcesConversionAcceleration = other.ResourcesConversionAcceleration;
            TroopsQueueHoursLimit = other.TroopsQueueHoursLimit;
            CaravanQuantity = other.CaravanQuantity;
            CaravanCapacity = other.CaravanCapacity;
            CaravanCapacityPercent = other.CaravanCapacityPercent;
            CaravanCapacityPercentBoost = other.CaravanCapacityPercentBoost;
            CaravanSpeed = other.CaravanSpeed;
            CaravanSpeedPercent = other.CaravanSpeedPercent;
            NumberOfAllies = other.NumberOfAllies;
            ResourceMiningBoostAutoRenewal = other.ResourceMiningBoostAutoRenewal;
            ResourceConsumptionBonusBoostAutoRenewal = other.ResourceConsumptionBonusBoostAutoRenewal;
            BuildTrooperFaster = other.BuildTrooperFaster;
            BuildDogFaster = other.BuildDogFaster;
            BuildReconFaster = other.BuildReconFaster;
            BuildRobotWithDiscount = other.BuildRobotWithDiscount;
            ConstructionWorkersCount = other.ConstructionWorkersCount;
            RegularResearchersCount = other.RegularResearchersCount;
            ActiveRepairingRobotsCount = other.ActiveRepairingRobotsCount;
            FreeTechnologiesResearched = other.FreeTechnologiesResearched;
            ResourceMiningBoosts = other.ResourceMiningBoosts;
            TroopsAcceleration = other.TroopsAcceleration;
            // Raised on the user's construction data so listeners re-read the boost list that was
            // just replaced.
            user.Construction.ResourceMiningBoostsChanged.Enqueue();
        }

        /// <summary>
        /// Folds the fields in a fixed order with multiply-by-397-and-xor; reordering the lines
        /// changes every resulting value. Arithmetic wraps in the default unchecked context. Null
        /// collections and a null capacity boost each contribute 0.
        /// </summary>
        public int CalcHash()
        {
            var hash = BuildingAcceleration.GetHashCode();
            hash = hash * 397 ^ ResearchAcceleration.GetHashCode();
            hash = hash * 397 ^ CaravanQuantity;
            hash = hash * 397 ^ CaravanCapacity.GetHashCode();
            hash = hash * 397 ^ CaravanCapacityPercent;
            hash = hash * 397 ^ CaravanCapacityPercentBoost.GetHashCode();
            hash = hash * 397 ^ CaravanSpeed.GetHashCode();
            hash = hash * 397 ^ CaravanSpeedPercent;
            hash = hash * 397 ^ NumberOfAllies;
            hash = hash * 397 ^ ResourceMiningBoostAutoRenewal.GetHashCode();
            hash = hash * 397 ^ ResourceConsumptionBonusBoostAutoRenewal.GetHashCode();
            hash = hash * 397 ^ BuildTrooperFaster.GetHashCode();
            hash = hash * 397 ^ BuildDogFaster.GetHashCode();
            hash = hash * 397 ^ BuildReconFaster.GetHashCode();
            hash = hash * 397 ^ BuildRobotWithDiscount.GetHashCode();
            hash = hash * 397 ^ ConstructionWorkersCount;
            hash = hash * 397 ^ RegularResearchersCount;
            hash = hash * 397 ^ ActiveRepairingRobotsCount;
            hash = hash * 397 ^ FreeTechnologiesResearched.GetHashCode();
            hash = hash * 397 ^ (ResourceMiningBoosts != null ? ResourceMiningBoosts.CalcHash() : 0);
            hash = hash * 397 ^ (TroopsAcceleration != null ? TroopsAcceleration.CalcHash(kvp => kvp.Value.GetHashCode()) : 0);
            hash = hash * 397 ^ (TroopsQueueHoursLimit != null ? TroopsQueueHoursLimit.CalcHash(kvp => kvp.Value.GetHashCode()) : 0);

            return hash;
        }

        /// <summary>
        /// Percent values are computed first and stored last. The Update* helpers compare the new
        /// percent with the still-stored old one, so storing earlier would make every coefficient 1
        /// and leave timers unchanged. With instant set, timers keep their finish times and only
        /// the stored figures change.
        /// </summary>
        public void UpdateAcceleration(UserEditContext user, DateTime fromTime, bool instant = false)
        {
            var newBuildingAcceleration = GetBuildingAcc(user);
            var newReasearchAcceleration = GetResearchAcc(user);
            var newResourcesConversionAcceleration = GetResourcesConversionAcc(user);
            var newCraftAcceleration = GetCraftAcc(user);

            if (!instant)
            {
                UpdateBuildings(user, newBuildingAcceleration, fromTime);
                UpdateTechnologies(user, newReasearchAcceleration, fromTime);
                UpdateTroopsOrders(user, fromTime);
                UpdateResourceConversionJob(user, newResourcesConversionAcceleration, fromTime);
                UpdateCraftOrder(user, newCraftAcceleration, fromTime);
            }

            BuildingAcceleration = newBuildingAcceleration;
            ResearchAcceleration = newReasearchAcceleration;
            ResourcesConversionAcceleration = newResourcesConversionAcceleration;
            CraftAcceleration = newCraftAcceleration;

            NumberOfAllies = GetNumberOfAllies(user);
            CaravanQuantity = GetCaravanQuantity(user);
            CaravanCapacityPercent = GetCaravanCapacityPercent(user);
            // The capacity percent is applied to the static base and rounded down. Example: base
            // 1000 with 15 percent gives floor(1000 * 1.15) = 1150.
            CaravanCapacity = Math.Floor(StaticData.Current.CaravanCapacity * ((100 + CaravanCapacityPercent) / 100.0));
            CaravanSpeedPercent = GetCaravanSpeedPercent(user);
            // Unlike capacity, speed is not rounded, so 10 percent on a base of 3 gives about 3.3
            // tiles per hour.
            CaravanSpeed = StaticData.Current.CaravanSpeed * ((100 + CaravanSpeedPercent) / 100.0);

            UpdatedBuildingAcceleration.Enqueue();
        }

        /// <summary>
        /// Overwrites or adds the cached percent for one troop type without touching running
        /// orders.
        /// </summary>
        public void UpdateTroopsAcceleration(UserReadContext cx, int id)
        {
            TroopsAcceleration[id] = GetTroopAcceleration(cx, id);
        }

        private double GetAccelerationCoeff(INConstructible c)
        {
            return GetAccelerationCoeff(c.Type);
        }

        /// <summary>
        /// Only the first matching kind is used, in the order building, troops, technology. A type
        /// of none of these kinds gets 0 percent, giving a coefficient of 1. Example: 25 percent
        /// gives (100 + 25) / 100 = 1.25, so durations are divided by 1.25.
        /// </summary>
        private double GetAccelerationCoeff(SceneObjectType type)
        {
            var acceleration = 0d;
            if (type.BuildingInfo != null)
            {
                acceleration = BuildingAcceleration;
            }
            else if (type.TroopsInfo != null)
            {
                // Troop acceleration is not cached here; it is recomputed from a user context
                // obtained for this call and disposed right after.
                using (var cx = AppModel.ReadUserOrUseCurrent())
                {
                    acceleration = GetTroopAcceleration(cx, type.Id);
                }
            }
            else if (type.TechnologyInfo != null)
            {
                acceleration = ResearchAcceleration;
            }

            acceleration = (100 + acceleration) / 100.0;
            return acceleration;
        }

        /// <summary>
        /// The stat value is a multiplier; ConvertFromPercent turns 1.2 into 20 percent.
        /// </summary>
        private static double GetBuildingAcc(UserReadContext user)
        {
            return ConvertFromPercent(user.EntityEffects.GetStatValue(EntityStatKindId.SectorBuildingsConstructionSpeed));
        }

        private static double GetResearchAcc(UserReadContext user)
        {
            return ConvertFromPercent(user.EntityEffects.GetStatValue(EntityStatKindId.SectorResearchSpeed));
        }
        
        private static double GetCraftAcc(UserReadContext user)
        {
            return ConvertFromPercent(user.EntityEffects.GetStatValue(EntityStatKindId.HeroCraftSpeed));
        }

        /// <summary>
        /// The training-time bonus from active effects is negated, so a bonus that shortens
        /// training becomes a positive acceleration percent. Example: a bonus of -20 gives 20.
        /// </summary>
        private double GetTroopAcceleration(UserReadContext user, int id)
        {
            var stat = user.EntityEffects.GetTroopStat(id, EntityStatKindId.TroopsTrainingTime, false);

            var redution = -stat.GetBonusFromEffects(EntityEffectsManager.StatEffectsByActivation.Active, false);
            return redution;
        }

        private static double GetResourcesConversionAcc(UserReadContext user)
        {
            var acc = ConvertFromPercent(user.EntityEffects.GetStatValue(EntityStatKindId.SectorMiningBiochips));
            return acc;
        }

        private static int GetNumberOfAllies(UserReadContext user)
        {
            // Allies count only from building levels; technologies are not summed here.
            return SumAccelerationBuildings(user, bi => bi.NumberOfAllies);
        }

        private static int GetCaravanQuantity(UserReadContext user)
        {
            var buildingsCaravanQuantity = SumAccelerationBuildings(user, bi => bi.CaravanQuantity);
            var technologiesCaravanQuantity = SumAccelerationTechnologies(user, ti => ti.CaravanQuantity);

            return buildingsCaravanQuantity + technologiesCaravanQuantity;
        }

        /// <summary>
        /// Adds building and technology level percents, the item effect truncated to int, the
        /// black-market boost (0 when null) and, only for alliance members, the alliance modifier
        /// truncated to int. It is an instance method because it reads CaravanCapacityPercentBoost.
        /// </summary>
        private int GetCaravanCapacityPercent(UserReadContext user)
        {
            var buildingsCaravanCapacity = SumAccelerationBuildings(user, bi => bi.CaravanCapacityPercent) +
                                           SumAccelerationTechnologies(user, ti => ti.CaravanCapacityPercent);

            buildingsCaravanCapacity += (int) user.Items.GetEffect(ItemEffectTypeId.CaravansCapacity);
            buildingsCaravanCapacity += CaravanCapacityPercentBoost ?? 0;

            if (user.Alliance.UserInAlliance)
                buildingsCaravanCapacity += (int) user.Alliance.GetStatModifier(EntityStatKindId.SectorCaravanCapacity);

            return buildingsCaravanCapacity;
        }

        /// <summary>
        /// Same sources as capacity, but with no item or black-market part.
        /// </summary>
        private static int GetCaravanSpeedPercent(UserReadContext user)
        {
            var caravanSpeedPercent = SumAccelerationBuildings(user, bi => bi.CaravanSpeed) +
                                      SumAccelerationTechnologies(user, ti => ti.CaravanSpeed);

            if (user.Alliance.UserInAlliance)
                caravanSpeedPercent += (int) user.Alliance.GetStatModifier(EntityStatKindId.SectorCaravanSpeed);
            return caravanSpeedPercent;
        }

        /// <summary>
        /// Buildings without building info or at level 0 add nothing, and a level that leaves the
        /// selected figure null adds 0.
        /// </summary>
        private static int SumAccelerationBuildings(UserReadContext user, Func<BuildingLevelInfo, int?> func)
        {
            var sum = 0;

            foreach (var b in user.Sector.Buildings)
            {
                var bot = b.Type.BuildingInfo;
                var level = b.Level;
                if (bot == null || level == 0)
                    continue;

                var li = b.Type.BuildingInfo.GetLevelInfo(level);
                sum += func(li) ?? 0;
            }
            return sum;
        }

        /// <summary>
        /// Also skips technologies whose level table is empty, so GetLevelInfo is only called when
        /// there is at least one level entry.
        /// </summary>
        private static int SumAccelerationTechnologies(UserReadContext user, Func<TechnologyLevelInfo, int?> func)
        {
            var sum = 0;

            foreach (var tech in user.Technologies.Get())
            {
                var bot = tech.Type.TechnologyInfo;
                var level = tech.Level;
                if (bot == null || level == 0 || bot.LevelInfos.Length == 0)
                    continue;

                var li = tech.Type.TechnologyInfo.GetLevelInfo(level);
                sum += func(li) ?? 0;
            }
            return sum;
        }

        /// <summary>
        /// The tolerance skips rescaling for changes under 0.0001 percent. Example: going from 25
        /// to 50 percent gives coef 150 / 125 = 1.2, so an hour still to go becomes 50 minutes.
        /// </summary>
        private void UpdateBuildings(UserEditContext user, double buildingAcc, DateTime fromTime)
        {
            if (Math.Abs(buildingAcc - BuildingAcceleration) < 0.0001)
                return;

            var coef = (100 + buildingAcc) / (100 + BuildingAcceleration);
            for (var i = 0; i < user.Sector.Buildings.Count; i++)
            {
                var building = user.Sector.Buildings[i];
                // Entries that fail validation keep their finish time unchanged.
                if (!ValidateBuliding(building))
                    continue;

                CorrectFinishTime(building, coef, fromTime);
            }
        }

        /// <summary>
        /// Not being in progress, or being broken, is skipped silently. A missing type, saleable
        /// info or next-level info is logged as an error and also skipped.
        /// </summary>
        private static bool ValidateBuliding(SceneObject building)
        {
            if (building == null)
            {
                Log.ErrorFormat("Building is null");
                return false;
            }

            if (!building.InProgress || building.BuildingInfo.Broken)
                return false;

            INConstructible constructable = building;

            if (constructable.Type == null)
            {
                Log.ErrorFormat("Constractable Type is null id: {0}, level: {1}, type id: {2}", building.Id, building.Level, building.TypeId);
                return false;
            }

            if (constructable.Type.SaleableInfo == null)
            {
                Log.ErrorFormat("Constractable SaleableInfo is null id: {0}, level: {1}, type id: {2}", building.Id, building.Level, building.TypeId);
                return false;
            }

            // An in-progress building is heading for its next level, so the level after the
            // current one must exist.
            var constructionItem = constructable.Type.SaleableInfo.GetLevelInfo(building.Level + 1);
            if (constructionItem == null)
            {
                Log.ErrorFormat("Constructable is null id: {0}, level: {1}, type id: {2}, total items count: {3}",
                                building.Id, building.Level, building.TypeId, constructable.Type.SaleableInfo.LevelInfos.Length);
                return false;
            }

            return true;
        }

        private void UpdateTechnologies(UserEditContext user, double researchAcc, DateTime fromTime)
        {
            if (Math.Abs(researchAcc - ResearchAcceleration) < 0.0001)
                return;

            var coef = (100 + researchAcc) / (100 + ResearchAcceleration);
            // Only technologies currently being researched are rescaled.
            var techs = user.Technologies.Get().Where(t => t.InProgress);
            foreach (var tech in techs)
            {
                CorrectFinishTime(tech, coef, fromTime);
            }
        }

        /// <summary>
        /// Works per troop type because each type has its own percent. New percents are written to
        /// TroopsAcceleration here, unlike the other helpers, which leave the stored value to
        /// UpdateAcceleration.
        /// </summary>
        private void UpdateTroopsOrders(UserEditContext user, DateTime fromTime)
        {
            var orders = user.Troops.Factory.GetOrdersInProgress();
            // A snapshot taken before the loop. Without it, the second order of the same type
            // would read the percent already written for the first one, see no change and keep its
            // old finish time.
            var oldTroopsAcceleration = new Dictionary<int, double>(TroopsAcceleration);
            foreach (var order in orders)
            {
                double taAcc;
                oldTroopsAcceleration.TryGetValue(order.TypeId, out taAcc);

                var newTaAcc = GetTroopAcceleration(user, order.TypeId);
                if (Math.Abs(taAcc - newTaAcc) < 0.0001)
                    continue;

                TroopsAcceleration[order.TypeId] = newTaAcc;

                // Example: old 0, new 20 gives coef 1.2, so 30 minutes left become 25.
                var coef = (100 + newTaAcc) / (100 + taAcc);
                CorrectFinishTime(order, coef, fromTime);
            }
        }

        /// <summary>
        /// Leaves the job alone when there is no job, when the percent barely changed, or when the
        /// job's conversion type has no duration in hours.
        /// </summary>
        private void UpdateResourceConversionJob(UserEditContext user, double resConversionAcc, DateTime fromTime)
        {
            if (user.ResourcesConversion == null || user.ResourcesConversion.CurrentJob == null)
                return;

            if (Math.Abs(resConversionAcc - ResourcesConversionAcceleration) < 0.0001)
                return;

            var coef = (100 + resConversionAcc) / (100 + ResourcesConversionAcceleration);
            var job = user.ResourcesConversion.CurrentJob;
            var type = StaticData.Current.ResourcesConversionData.GetType(job.TypeId);
            if (!type.DurationHours.HasValue)
                return;

            CorrectFinishTime(job, coef, fromTime);
        }

        private void UpdateCraftOrder(UserEditContext user, double craftAcc, DateTime fromTime)
        {
            var order = user.Hero.CurrentCraftOrder;

            if (order == null)
                return;

            if (Math.Abs(craftAcc - CraftAcceleration) < 0.0001)
                return;

            // The coefficient is computed before the recipe check. An unknown recipe throws before
            // the order's finish time is modified.
            var coef = (100 + craftAcc) / (100 + CraftAcceleration);

            var recipe = StaticData.Current.HeroData.GetRecipe(order.RecipeId);
            if (recipe == null)
                throw new ClientLogicException(ErrorCode.Hero_Craft_UnknownRecipe, "Unknown recipe");

            CorrectFinishTime(order, coef, fromTime);
        }

        /// <summary>
        /// Items without a finish time are left as they are; the three overloads differ only in
        /// where that time is stored.
        /// </summary>
        private static void CorrectFinishTime(INConstructible c, double coef, DateTime currentTime)
        {
            if (!c.ConstructionInfo.ConstructionFinishTime.HasValue)
                return;

            c.ConstructionInfo.ConstructionFinishTime = CorrectFinishTimeImpl(currentTime, 
                c.ConstructionInfo.ConstructionFinishTime.Value, coef);
        }

        public static void CorrectFinishTime(CraftOrder c, double coef, DateTime currentTime)
        {
            if (!c.ConstructionFinishTime.HasValue)
                return;

            c.ConstructionFinishTime = CorrectFinishTimeImpl(currentTime, c.ConstructionFinishTime.Value, coef);
        }

        private static void CorrectFinishTime(ResourcesConversionJob job, double coef, DateTime currentTime)
        {
            if (!job.ConversionFinishTime.HasValue)
                return;

            job.ConversionFinishTime = CorrectFinishTimeImpl(currentTime, job.ConversionFinishTime.Value, coef);
        }

        /// <summary>
        /// Only the time still remaining after currentTime is divided by coef, and the result is
        /// normalized. Example: at 12:00 with finish 13:00 and coef 1.2, 3600 s / 1.2 = 3000 s
        /// gives 12:50. A finish time already past gives negative remaining time, which is scaled
        /// the same way. A zero coef returns currentTime.
        /// </summary>
        private static DateTime CorrectFinishTimeImpl(DateTime currentTime, DateTime finishTime, double coef)
        {
            if (coef == 0)
                return currentTime;

            return Normalizer.NormalizeTime(currentTime.AddTicks(
                (new TimeSpan((long) ((finishTime.Ticks - currentTime.Ticks) * (1.0 / coef)))).Ticks));
        }

        /// <summary>
        /// Creates the info object when missing. For an instant buy, the finish time equals the
        /// start and the stored clean seconds stay 0. Otherwise the stored seconds are the
        /// unaccelerated figure, and the finish time may be null when no further level exists.
        /// </summary>
        public void SetConstructionPeriod(INConstructible c, DateTime startTime, int buildingsCount = 0, bool isInstantBuy = false)
        {
            if (c.ConstructionInfo == null)
                c.ConstructionInfo = new ConstructionObjInfo();

            long cleanConstructionSeconds = 0;
            c.ConstructionInfo.InstantFinish = isInstantBuy;
            c.ConstructionInfo.ConstructionStartTime = startTime;
            c.ConstructionInfo.ConstructionFinishTime = isInstantBuy ? startTime : GetConstructionFinishedTime(c, out cleanConstructionSeconds);
            c.ConstructionInfo.ConstructionSeconds = cleanConstructionSeconds;
        }

        /// <summary>
        /// Converts the order's stored seconds to ticks and divides by the troop type's current
        /// coefficient. Example: 600 s with 20 percent gives 6,000,000,000 / 1.2 ticks, which is
        /// 500 s.
        /// </summary>
        public long GetBoostConstructionTicks(TroopsOrder troopsOrder)
        {
            var boostConstructionSeconds = troopsOrder.ConstructionSeconds;
            return (long) (boostConstructionSeconds * TimeSpan.TicksPerSecond/GetAccelerationCoeff(troopsOrder));
        }

        /// <summary>
        /// The duration is that of the level being built, one above the current level.
        /// </summary>
        public long GetCleanConstructionSeconds(INConstructible c)
        {
            return GetCleanConstructionSeconds(c.Type, c.ConstructionInfo.Level + 1);
        }

        /// <summary>
        /// Returns 0 for a level beyond the table. Otherwise the base seconds are scaled by the
        /// daily event matching the first kind found (troops, then building, then technology) and
        /// truncated to whole seconds.
        /// </summary>
        public long GetCleanConstructionSeconds(SceneObjectType sot, int level)
        {
            if (level > sot.SaleableInfo.LevelInfos.Length)
                return 0;
            var constructionSeconds = sot.SaleableInfo.GetLevelInfo(level).ConstructionSeconds;

            if (sot.TroopsInfo != null)
            {
                constructionSeconds = (long) AppModel.DailyEvents.ScaleForEvent(DailyEventContentId.TroopsConstructionSpeed, constructionSeconds);
            }
            else if (sot.BuildingInfo != null)
            {
                constructionSeconds = (long) AppModel.DailyEvents.ScaleForEvent(DailyEventContentId.BuildingsConstructionSpeed, constructionSeconds);
            }
            else if (sot.TechnologyInfo != null)
            {
                constructionSeconds = (long) AppModel.DailyEvents.ScaleForEvent(DailyEventContentId.TechnologyResearchSpeed, constructionSeconds);
            }
            return constructionSeconds;
        }

        /// <summary>
        /// Accelerated duration: clean ticks divided by the coefficient and truncated. Example:
        /// 1000 s at 25 percent gives 800 s in ticks.
        /// </summary>
        public long GetConstructionTicks(INConstructible c)
        {
            return (long) (GetCleanConstructionTicks(c)/GetAccelerationCoeff(c));
        }

        public long GetConstructionTicks(SceneObjectType sot, int level)
        {
            return (long) (GetCleanConstructionTicks(sot, level)/GetAccelerationCoeff(sot));
        }

        public long GetCleanConstructionTicks(INConstructible c)
        {
            return GetCleanConstructionSeconds(c)*TimeSpan.TicksPerSecond;
        }

        public long GetCleanConstructionTicks(SceneObjectType sot, int level)
        {
            return GetCleanConstructionSeconds(sot, level) * TimeSpan.TicksPerSecond;
        }

        /// <summary>
        /// Returns null without a start time or when the current level is already the last in the
        /// table. Otherwise it returns start plus accelerated ticks, normalized. The out value is
        /// the clean, unaccelerated seconds.
        /// </summary>
        private DateTime? GetConstructionFinishedTime(INConstructible c, out long cleanConstructionSeconds)
        {
            cleanConstructionSeconds = 0;
            if (c.ConstructionInfo?.ConstructionStartTime == null)
                return null;

            var info = c.Type.SaleableInfo;
            var level = c.ConstructionInfo.Level;

            if (level >= info.LevelInfos.Length)
                return null;

            cleanConstructionSeconds = GetCleanConstructionSeconds(c);
            return Normalizer.NormalizeTime(
                c.ConstructionInfo.ConstructionStartTime.Value.AddTicks((long) (cleanConstructionSeconds*
                                                                                TimeSpan.TicksPerSecond/
                                                                                GetAccelerationCoeff(c))));
        }
        
        /// <summary>
        /// Checks Titanite, Uranium, Money and Silver in that order, and the first positive amount
        /// decides the type. An item without resource boost data, or with no positive amount,
        /// throws ArgumentException.
        /// </summary>
        public BoostTypeId GetBoostTypeId(BlackMarketItem item)
        {
            if (item.ResourcesBoostData != null)
            {
                if (item.ResourcesBoostData.Resources.Titanite > 0)
                {
                    return BoostTypeId.ResourcesTitanite;
                }
                if (item.ResourcesBoostData.Resources.Uranium > 0)
                {
                    return BoostTypeId.ResourcesUranium;
                }
                if (item.ResourcesBoostData.Resources.Money > 0)
                {
                    return BoostTypeId.ResourcesMoney;
                }
                if (item.ResourcesBoostData.Resources.Silver > 0)
                {
                    return BoostTypeId.ResourcesSilver;
                }
            }
            throw new ArgumentException();
        }

        /// <summary>
        /// The duplicate check runs before any change, so a rejected call leaves the list and the
        /// renewal flag untouched. The renewal flag is a single field shared by all boosts, and
        /// every successful add overwrites it.
        /// </summary>
        public ResourceMiningBoost AddMiningBoost(ResourceMiningBoost boost, bool autoRenewal)
        {
            if (GetMiningBoost(boost.TypeId) != null)
                throw new ClientLogicException(ErrorCode.Boost_ResourceMiningBoostAlreadyActive, "Boost is already added");

            ResourceMiningBoostAutoRenewal = autoRenewal;
            ResourceMiningBoosts.Add(boost);
            return boost;
        }

        /// <summary>
        /// Example: a type with a Period of 24 gives Until = time plus one day.
        /// </summary>
        public ResourceMiningBoost AddMiningBoost(DateTime time, ResourceMiningBoostType type, bool autoRenewal)
        {
            if (GetMiningBoost(type.BoostTypeId) != null)
                throw new ClientLogicException(ErrorCode.Boost_ResourceMiningBoostAlreadyActive, "Boost is already added");

            var boost = new ResourceMiningBoost
            {
                TypeId = type.BoostTypeId,
                BoostPercentage = type.Percentage,
                Until = time + TimeSpan.FromHours(type.Period)
            };

            ResourceMiningBoostAutoRenewal = autoRenewal;
            ResourceMiningBoosts.Add(boost);
            return boost;
        }

        /// <summary>
        /// Returns null when no boost of that type is active.
        /// </summary>
        public ResourceMiningBoost GetMiningBoost(BoostTypeId id)
        {
            return ResourceMiningBoosts.FirstOrDefault(boost => boost.TypeId == id);
        }

        /// <summary>
        /// List boosts are turned into fractions, so 25 percent adds 0.25 to its resource. A boost
        /// type outside the four resources throws.
        /// </summary>
        public Resources GetResourceMiningBoost(UserReadContext user)
        {
            var resources = new Resources();
            foreach (var boost in ResourceMiningBoosts)
            {
                var percent = boost.BoostPercentage/100.0;
                switch (boost.TypeId)
                {
                    case BoostTypeId.ResourcesTitanite:
                        resources.Titanite += percent;
                        break;
                    case BoostTypeId.ResourcesUranium:
                        resources.Uranium += percent;
                        break;
                    case BoostTypeId.ResourcesMoney:
                        resources.Money += percent;
                        break;
                    case BoostTypeId.ResourcesSilver:
                        resources.Silver += percent;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            // For each resource only the first item-sourced applied effect is added, and its value
            // is added as it stands, with no division by 100.
            var titaniteFromItems =
                user.EntityEffects.GetSectorStat(EntityStatKindId.SectorMiningTitanite).AppliedEffects.FirstOrDefault(
                    effect => effect.Source == EffectSourceKindId.Item);
            if (titaniteFromItems != null)
                resources.Titanite += titaniteFromItems.Value;

            var uraniumFromItems =
                user.EntityEffects.GetSectorStat(EntityStatKindId.SectorMiningUranium).AppliedEffects.FirstOrDefault(effect => effect.Source == EffectSourceKindId.Item);
            if (uraniumFromItems != null)
                resources.Uranium += uraniumFromItems.Value;

            var moneyFromItems = 
                user.EntityEffects.GetSectorStat(EntityStatKindId.SectorMiningMoney).AppliedEffects.FirstOrDefault(effect => effect.Source == EffectSourceKindId.Item);
            if (moneyFromItems != null)
                resources.Money += moneyFromItems.Value;

            var silverFromItems =
                user.EntityEffects.GetSectorStat(EntityStatKindId.SectorMiningSilver).AppliedEffects.FirstOrDefault(effect => effect.Source == EffectSourceKindId.Item);
            if (silverFromItems != null)
                resources.Silver += silverFromItems.Value;

            var freeTechnologiesBonus = StaticData.Current.FreeTechnologiesReseachedMiningBonusPercent;
            // The static free-technologies bonus is added only when the flag is set and the static
            // data defines it.
            if (FreeTechnologiesResearched && freeTechnologiesBonus != null)
                resources.Add(freeTechnologiesBonus);

            return resources;
        }

        /// <summary>
        /// Passes when free caravans are at least the number the payload needs. A payload needing 0
        /// always passes, even with no caravans.
        /// </summary>
        public bool ValidateCaravans(UserReadContext user, TradingPayload tradingUnitInfo)
        {
            if (GetFreeCaravansCount(user) < GetCaravanUsage(tradingUnitInfo))
                return false;

            return true;
        }

        /// <summary>
        /// Returns quantity minus caravans held by trading offers and by the user's own units
        /// carrying a trading payload. A quantity of 0 returns 0 at once. The result is not
        /// clamped, so it can drop below zero when more are in use than the current quantity.
        /// </summary>
        public int GetFreeCaravansCount(UserReadContext user)
        {
            var max = CaravanQuantity;
            if (max == 0)
                return 0;

            var used = 0;

            foreach (var offer in user.Trading.Offers)
            {
                used += offer.OfferInfo.NumberOfCaravans;
            }

            var id = user.Id;
            foreach (var unit in user.Units.Get())
            {
                if (unit.OwnerUserId != id || unit.TradingPayload == null)
                    continue;

                used += unit.TradingPayload.NumberOfCaravans;
            }

            return max - used;
        }

        /// <summary>
        /// A drawing part always takes one caravan and is checked before resources, so resources
        /// sent alongside it are not counted.
        /// </summary>
        public int GetCaravanUsage(TradingPayload tradingUnitInfo)
        {
            if (tradingUnitInfo.DrawingPart != null)
                return 1;

            if (tradingUnitInfo.Resources != null)
                return GetCaravanUsage(tradingUnitInfo.Resources);

            return 0;
        }

        public int GetCaravanUsage(TradingOffer tradingOffer)
        {
            if (tradingOffer.OfferInfo.DrawingPart != null)
                return 1;

            if (tradingOffer.OfferInfo.Resources != null)
                return GetCaravanUsage(tradingOffer.OfferInfo.Resources);

            return 0;
        }

        /// <summary>
        /// Rounds up against the event-scaled capacity. Example: 2500 units at capacity 1000 gives
        /// ceil(2.5) = 3 caravans. Anything under 1 needs none.
        /// </summary>
        public int GetCaravanUsage(Resources res)
        {
            var sum = res.GetAny();
            if (sum < 1) // ignore resources less than 1
                return 0;

            return (int) Math.Ceiling(sum/GetCaravanCapacity());
        }

        /// <summary>
        /// The stored capacity is scaled by the daily caravan-capacity event each time this is
        /// called, without changing the stored value.
        /// </summary>
        public double GetCaravanCapacity()
        {
            return AppModel.DailyEvents.ScaleForEvent(DailyEventContentId.CaravansCapacity, CaravanCapacity);
        }

        /// <summary>
        /// Builds a new array of the orders whose TypeId matches.
        /// </summary>
        private static TroopsOrder[] GetOrdersByTypeId(TroopsOrder[] orders, int typeId)
        {
            return orders.Where(to => to.TypeId == typeId).ToArray();
        }

        /// <summary>
        /// Turns a multiplier stat into a percent above 100. Examples: 1.3 gives 30, and 0.9 gives
        /// -10.
        /// </summary>
        private static double ConvertFromPercent(double value)
        {
            return 100 * value - 100;
        }
    }
}
