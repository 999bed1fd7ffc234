/*
 * Read-side queries over one user's troops, their losses and revival state, built on the user's
 * stored troop data, technology center and wrapper, plus static game data and the app model. Loss
 * lists are read raw or as filtered clones, and these clones feed the totals and the
 * nearest-expiry lookup. Wonder (super hospital) losses are handled alongside regular ones for
 * discounts, time left and revival counts. Strategy helpers pick the support list that matches a
 * strategy's kind and use it for bonus and capacity maths. Cost checks, quest progress and
 * alliance troop views read the current UserReadContext or the factory's pending orders.
 */
namespace Assets.Model.Base.Gameplay.Units
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using Assets.Model.Base.Common.Events;
    using Assets.Model.Base.Common.Logging;
    using Assets.Model.Base.Common.Misc;
    using Gameplay.Common.SceneObjects;
    using Gameplay.Common.SceneObjectTypes;
    using Gameplay.Common.SceneObjectTypes.Info;
    using Gameplay.Locations.Notes;
    using Gameplay.Locations.Wonder;
    using Gameplay.Map;
    using Gameplay.Quests.Completions;
    using Gameplay.Static;
    using Gameplay.Technologies;
    using Gameplay.Troops;
    using Gameplay.Users;

    public abstract class TroopsWrapperReadOnly
    {
        /// <summary>
        /// Takes troop data and the technology center from the user's game data, keeps the wrapper
        /// for time, sector, alliance and shop lookups, and builds the factory wrapper from the
        /// same user.
        /// </summary>
        protected TroopsWrapperReadOnly(User user, UserWrapper wrapper)
        {
            this.TroopsData = user.GameData.TroopsData.MustBeUpdatable();
            this.TechnologyCenter = user.GameData.TechnologyCenter.MustBeUpdatable();
            this.User = wrapper;
            this.Factory = new TroopsFactoryWrapper(user);
        }

        public TroopsFactoryWrapperReadOnly Factory { get; private set; }

        protected Assets.Model.Base.Gameplay.Troops.UserTroopsData TroopsData;
        protected TechnologyCenter TechnologyCenter;
        protected UserWrapper User;

        protected static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public UserEvent<Troops> OnTroopsChanged = new UserEvent<Troops>("Troops.OnTroopsChanged");
        public UserEvent OnLossesChanged = new UserEvent("Troops.OnLoosesChanged");

        public Troops Get()
        {
            return TroopsData.Troops;
        }

        public bool HasTroops(int troopTypeId, int count)
        {
            // ContainsKey is checked first, so a type the user has never held returns false even
            // when count is zero or less.
            return TroopsData.Troops.CountByType.ContainsKey(troopTypeId) && TroopsData.Troops.CountByType[troopTypeId] >= count;
        }


        /// <summary>
        /// The stored list as it is, with expired and empty entries still in it; Losses below is
        /// the filtered view.
        /// </summary>
        public List<TroopsLosses> RawLosses
        {
            get { return this.TroopsData.TroopsLosses; }
        }

        public List<TroopsLosses> RawFreeLosses
        {
            get { return this.TroopsData.FreeTroopsLosses; }
        }

        public WonderTroopsLosses WonderBattleLosses
        {
            get
            {
                return this.TroopsData.WonderBattleLosses;
            }
        }

        /// <summary>
        /// Each read filters and clones again, so a caller that reads it twice gets two separate
        /// lists.
        /// </summary>
        public List<TroopsLosses> Losses
        {
            get { return this.GetLosses(TroopsData.TroopsLosses); }
        }

        public List<TroopsLosses> FreeLosses
        {
            get
            {
                return this.GetLosses(TroopsData.FreeTroopsLosses);
            }
        }

        /// <summary>
        /// Keeps only entries whose ExpirationDate is later than the wrapper's normalized time and
        /// whose Losses are not empty, and adds a clone of each. Null comes back both for null or
        /// empty input and when no entry passes the filter, so callers must check for null rather
        /// than for an empty list.
        /// </summary>
        private List<TroopsLosses> GetLosses(List<TroopsLosses> losses)
        {
            if (losses == null || losses.Count == 0)
            {
                return null;
            }

            List<TroopsLosses> result = null;
            foreach (var itemToClone in losses.Where(l => this.User.Normalization.Time < l.ExpirationDate && l.Losses.IsEmpty == false))
            {
                if (result == null)
                {
                    result = new List<TroopsLosses>();
                }

                result.Add(itemToClone.Clone());
            }

            return result;
        }



        /// <summary>
        /// Проверка всех заказов находящихся в очереди на закупку, и их совокупной цены
        /// </summary>
        public bool CheckOperationIsSafe(Dictionary<int,long> buyObjects)
        {
            // The balance is the hourly money income from the current read context, not a stock
            // amount.
            UserReadContext ucontext = UserReadContext.Current;
            double balance = ucontext.Resources.ResourcesPerHour.Money;
            // Below 10 the purchase is refused before any cost is summed.
            if (balance<10)
            {
                return false;
            }

            double totalCost = 0;
            foreach (var item in buyObjects)
            {
                var typeId = item.Key;
                var count = item.Value;

                var type = StaticData.GetObjectType(typeId);
                // Level-1 money is negated to give a positive cost. For example, a stored -5 per
                // unit with 10 ordered adds 50, and a balance of 100 passes because 100 - 50 = 50
                // is more than 10.
                var costPerType = -1 * type.TroopsInfo.GetLevelInfo(1).Resources.Money;
                totalCost += costPerType * count;
            }

            return balance - totalCost > 10;
        }


        /// <summary>
        /// Проверка возможности закупки по запросу на поставку войск в стратегии
        /// </summary>
        public bool CheckOperationIsSafeForBoost(Dictionary<int, int> buyObjects)
        {
            UserReadContext ucontext = UserReadContext.Current;
            double balance = ucontext.Resources.ResourcesPerHour.Money;

            double totalCost = 0;
            foreach (var item in buyObjects)
            {
                var typeId = item.Key;
                var count = item.Value;

                var type = StaticData.GetObjectType(typeId);
                var costPerType = -1 * type.TroopsInfo.GetLevelInfo(1).Resources.Money;
                totalCost += costPerType * count;
            }


            double orderCosts = 0;
            foreach (var order in ucontext.Troops.Factory.Orders)
            {
                var type = StaticData.GetObjectType(order.TypeId);
                // Order types without troop info add no cost. In the requested list above, every
                // type must have TroopsInfo or its dereference throws.
                if (type.TroopsInfo == null)
                {
                    continue;
                }

                var resources = type.TroopsInfo.GetLevelInfo(1).Resources;
                orderCosts += -1 * resources.Money * order.PendingCount;
            }

            // A MinimalMoneyBalance of 0 turns the check off. Otherwise, with balance 100,
            // requested 30 and pending 20, the result is true only if 50 exceeds the minimum.
            return StaticData.Current.MinimalMoneyBalance == 0 || balance - totalCost - orderCosts > StaticData.Current.MinimalMoneyBalance;
        }

        /// <summary>
        /// Picks the support list that matches the strategy's kind: attack, defense or
        /// intelligence. Any other kind returns null.
        /// </summary>
        private List<SupportItem> GetStrategySupportItems(SceneObjectType strategyType)
        {
            var s = strategyType.TroopsInfo.SupportParameters;
            switch (strategyType.TroopsInfo.KindId)
            {
                case TroopsKindId.Attacking:
                    return s.Attack;
                case TroopsKindId.Defensive:
                    return s.Defense;
                case TroopsKindId.Recon:
                    return s.Intelligence;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Same kind switch as GetStrategySupportItems, but each item's troop type id is resolved
        /// to its static object type, and ids with no known type are dropped.
        /// </summary>
        public List<SceneObjectType> GetStrategySupportTypes(SceneObjectType strategyType)
        {
            var s = strategyType.TroopsInfo.SupportParameters;
            switch (strategyType.TroopsInfo.KindId)
            {
                case TroopsKindId.Attacking:
                    return s.Attack.Select(a =>
                        {
                            var type = a.TroopsTypeId;
                            return StaticData.GetObjectType((int)type);
                        })
                        .Where(o => o != null)
                        .ToList();
                case TroopsKindId.Defensive:
                    return s.Defense.Select(a =>
                        {
                            var type = a.TroopsTypeId;
                            return StaticData.GetObjectType((int)type);
                        })
                        .Where(o => o != null)
                        .ToList();
                case TroopsKindId.Recon:
                    return s.Intelligence.Select(a =>
                        {
                            var type = a.TroopsTypeId;
                            return StaticData.GetObjectType((int)type);
                        })
                        .Where(o => o != null)
                        .ToList();
                default:
                    return null;
            }
        }

        public double GetStrategySupportBonus(SceneObjectType strategyType, TroopsTypeId troopsTypeId)
        {
            var s = strategyType.TroopsInfo.SupportParameters;
            switch (strategyType.TroopsInfo.KindId)
            {
                case TroopsKindId.Attacking:
                    // Single throws when the troop type appears in the kind's list either zero
                    // times or more than once.
                    return s.Attack.Single(a => a.TroopsTypeId == troopsTypeId).Bonus;
                case TroopsKindId.Defensive:
                    return s.Defense.Single(a => a.TroopsTypeId == troopsTypeId).Bonus;
                case TroopsKindId.Recon:
                    return s.Intelligence.Single(a => a.TroopsTypeId == troopsTypeId).Bonus;
                default:
                    return 0;
            }
        }

        public double GetStrategyMaxBonus(SceneObjectType strategyType)
        {
            var type = strategyType.TroopsInfo.SupportParameters;
            switch (strategyType.TroopsInfo.KindId)
            {
                case TroopsKindId.Attacking:
                    return type.MaxAttack;
                case TroopsKindId.Defensive:
                    return type.MaxDefence;
                case TroopsKindId.Recon:
                    return type.MaxIntelligence;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// The per-strategy maximum scaled by the number of strategies; for example, a max of 0.5
        /// with 4 strategies gives 2.
        /// </summary>
        public double GetStrategyMaxBonus(SceneObjectType strategyType, long count)
        {
            return this.GetStrategyMaxBonus(strategyType) * count;
        }

        public long GetStrategyMaxCapacity(SceneObjectType strategyType, long count)
        {
            var capVal = strategyType.TroopsInfo.SupportParameters.Capacity;
            return capVal * count;
        }

        /// <summary>
        /// Adds bonus × count for each support item whose troop type is in the group; for example,
        /// bonus 0.2 with 10 units plus bonus 0.1 with 5 units gives 2.5.
        /// </summary>
        public double GetStrategyCurrentBonus(SceneObjectType strategyType, 
            Dictionary<int, long> existingSupportGroup)
        {
            double bonus = 0;
            var items = this.GetStrategySupportItems(strategyType);

            foreach (var item in items)
            {
                foreach (var kvp in existingSupportGroup)
                {
                    if ((int)item.TroopsTypeId == kvp.Key)
                    {
                        bonus += item.Bonus * kvp.Value;
                    }
                }
            }
            return bonus;
        }

        /// <summary>
        /// Gets troops belonging to specified strategy (according to effectiveness)
        /// </summary>
        /// <param name="selectedTroops">Troops in strategy + selected troops</param>
        public Dictionary<int, long> GetStrategyExistingSupportGroup(SceneObjectType strategyType,
            Dictionary<int, long> selectedTroops, long strategyCount)
        {
            var curEffectiveSum = 0L;
            var supportGroup = new Dictionary<int, long>();
            var items = this.GetStrategySupportItems(strategyType);
            // Total capacity is the per-strategy capacity times the strategy count.
            var capacity = strategyType.TroopsInfo.SupportParameters.Capacity * strategyCount;

            // Fills capacity greedily, highest bonus first. With capacity 20, type A (bonus 0.5,
            // 15 held) takes 15, then type B (bonus 0.3, 10 held) takes only the remaining 5, and
            // the method returns at once.
            foreach (var item in items.OrderByDescending(i => i.Bonus))
            {
                long count;
                if (!selectedTroops.TryGetValue((int)item.TroopsTypeId, out count))
                {
                    continue;
                }

                var spareCapacity = curEffectiveSum + count > capacity ? capacity - curEffectiveSum : count;
                curEffectiveSum += spareCapacity;
                // Dictionary.Add throws if the same troop type shows up twice among the support
                // items.
                supportGroup.Add((int)item.TroopsTypeId, spareCapacity);

                if (curEffectiveSum == capacity)
                {
                    return supportGroup;
                }
            }
            return supportGroup;
        }

        public int GetLossesCount(UserReadContext user, int id)
        {
            var count = 0;

            // Expired wonder losses count only the share set by the resurrection percent, passed
            // as a fraction (50 becomes 0.5). Regular losses pass 1 and are read from the raw
            // list, expired entries included.
            if (this.IsSuperHospitalHasExpiredTroops())
            {
                count += user.Troops.WonderBattleLosses.TroopsLosses.GetCountById(id, StaticData.Current.ResurrectionData.LossesResurrectionPercents / 100f);
            }

            foreach (var l in this.TroopsData.TroopsLosses)
            {
                count += l.GetCountById(id, 1);
            }

            return count;
        }

        /// <summary>
        /// Sums Capacity() over the filtered Losses and FreeLosses views, so only unexpired,
        /// non-empty entries count.
        /// </summary>
        public long GetTotalTroopsLossesCount()
        {
            var total = 0L;

            if (this.Losses != null)
            {
                foreach (var loss in this.Losses)
                {
                    total += loss.Losses.Capacity();
                }
            }

            if (this.FreeLosses != null)
            {
                foreach (var loss in this.FreeLosses)
                {
                    total += loss.Losses.Capacity();
                }
            }

            return total;
        }

        /*
         *  Процент воскрешения потерь бесплатным способом.
         */
        public double GetFreeRessurectionPercent()
        {
            // Only the hospital building gives a free revival percent; with
            // no such building, no level info or no value set, the result is 0.
            var observatory = User.Sector.Buildings.FirstOrDefault(b => b.TypeId == BuildingTypeId.BuildingIdHospital);

            if (observatory == null)
            {
                return 0;
            }

            // The level info is looked up at the building's current level.
            var lvlInfo = observatory.Type.BuildingInfo.GetLevelInfo(observatory.Level);
            if (lvlInfo == null)
            {
                return 0;
            }

            return lvlInfo.FreeLossesResurrectionPercent.HasValue ? lvlInfo.FreeLossesResurrectionPercent.Value : 0;
        }

        /// <summary>
        /// Возвращает время самых близких потерь войск 
        /// с учетом потерь у чуда, которые только истекли
        /// </summary>
        public DateTime? GetNearestLostUnitTime()
        {
            // Expired wonder losses can supply a time even when the regular list holds no
            // non-empty entry.
            var IsWonderTroops = this.IsSuperHospitalHasExpiredTroops();

            if (this.RawLosses == null)
            {
                return null;
            }

            if (this.RawLosses.Count == 0 || this.RawLosses.FirstOrDefault(rl => rl.Losses.CountByType.Count != 0) == null)
            {
                if (!IsWonderTroops)
                {
                    return null;
                }
            }

            // With expired wonder losses, the start value is the wonder expiration pushed forward
            // by GetExpirationDate's default days limit. The loop then lowers it to any earlier
            // expiration among non-empty regular entries.
            DateTime result = IsWonderTroops ? 
                this.GetExpirationDate(this.WonderBattleLosses.TroopsLosses.ExpirationDate) : this.RawLosses[0].ExpirationDate;

            foreach (var rl in this.RawLosses)
            {
                if (rl.Losses.CountByType.Count != 0 && result > rl.ExpirationDate)
                {
                    result = rl.ExpirationDate;
                }
            }
            return result;
        }

        /// <summary>
        /// Проверяет, есть ли у чуда потери
        /// </summary>
        public bool SuperHospitalIsHaveTroops()
        {
            return WonderBattleLosses != null
                   && WonderBattleLosses.TroopsLosses != null
                   && WonderBattleLosses.TroopsLosses.Losses.CountByType.Count > 0;
        }

        /// <summary>
        /// Возвращает скидку для воскрешения войск в суперлазарете
        /// </summary>
        public int GetSuperHospitalDiscount()
        {
            // The discount comes from the first source that applies: the alliance recorded on the
            // wonder losses, then the user's current alliance, then the static wonder discount.
            if (WonderBattleLosses != null && WonderBattleLosses.WonderBattleLossesAllianceId != null)
            {
                return GetAllianceWonderResurrectionDiscount((long)WonderBattleLosses.WonderBattleLossesAllianceId);
            }

            if (this.User.Alliance != null && this.User.Alliance.HasAlliance)
            {
                return GetAllianceWonderResurrectionDiscount(User.Alliance.Id);
            }

            return StaticData.Current.ResurrectionData.WonderBattleStaticDiscount;
        }

        /// <summary>
        /// When the alliance's note is a king, the king discount applies. A null note or a non-king
        /// note gets the static wonder-battle discount.
        /// </summary>
        public int GetAllianceWonderResurrectionDiscount(long allyId)
        {
            Assets.Model.Base.Gameplay.Alliances.Notes.AllianceNote d = AppModel.AllianceNotes[allyId];
            if (d == null || !d.IsKing)
            {
                return StaticData.Current.ResurrectionData.WonderBattleStaticDiscount;
            }

            return StaticData.Current.ResurrectionData.KingStaticDiscount;
        }

        /// <summary>
        /// Возвращает оставшееся время до воскрешения войск в суперлазарете
        /// </summary>
        public TimeSpan GetSuperHospitalResurrectionTimeLeft()
        {
            DateTime now = AppModel.ServerTime.UtcNow;
            // When no wonder losses are pending, or they have already expired, the time left comes
            // from an ongoing siege instead. The || short-circuits, so the expiration is not read
            // when there are no losses.
            if (!this.SuperHospitalIsHaveTroops() || this.IsWonderTroopsLossesResurrectionTimeElapsed())
            {
                LocationNote note = AppModel.LocationNotes.GetWonderNote();
                if (note != null && note.WonderInfo != null && note.WonderInfo.SiegeState == WonderState.Siege)
                {
                    TimeSpan def;
                    if (note.WonderInfo.SiegeStartTime != null && note.WonderInfo.SiegeStartTime.Value < now)
                    {
                        // The limit is in whole hours. With a 24-hour limit and a siege that
                        // started 5 hours ago, 19 hours are returned; once the limit is reached or
                        // passed, zero is returned.
                        def = new TimeSpan(0, (int)StaticData.Current.ResurrectionData.WonderBattleResurrectionHoursLimit, 0, 0);
                        TimeSpan diff = now - note.WonderInfo.SiegeStartTime.Value;
                        if (diff < def)
                        {
                            return def - diff;
                        }
                    }
                }
                
                return new TimeSpan(0);
            }

            return this.WonderBattleLosses.TroopsLosses.ExpirationDate - now;
        }

        /// <summary>
        /// Проверяет есть ли у чуда истекшие потери
        /// </summary>
        public bool IsSuperHospitalHasExpiredTroops()
        {
            // The && short-circuits, so the expiration check runs only after losses are known to
            // exist; called on its own it dereferences WonderBattleLosses directly.
            return this.SuperHospitalIsHaveTroops() && this.IsWonderTroopsLossesResurrectionTimeElapsed();
        }

        public bool IsWonderTroopsLossesResurrectionTimeElapsed()
        {
            // An expiration exactly equal to the server time counts as elapsed.
            return (this.WonderBattleLosses.TroopsLosses.ExpirationDate - AppModel.ServerTime.UtcNow).Ticks <= 0;
        }

        /// <summary>
        /// Maps both variants of each group to the same level, from 2 for infantry up to 5 for
        /// aerospace. Any other group throws ArgumentOutOfRangeException.
        /// </summary>
        public int GetRequiredLevelForMutation(TroopsGroupId groupId)
        {
            switch (groupId)
            {
                case TroopsGroupId.Infantry:
                case TroopsGroupId.Infantry2:
                    return 2;
                case TroopsGroupId.Armoured:
                case TroopsGroupId.Armoured2:
                    return 3;
                case TroopsGroupId.Artillery:
                case TroopsGroupId.Artillery2:
                    return 4;
                case TroopsGroupId.Aerospace:
                case TroopsGroupId.Aerospace2:
                    return 5;
                default:
                    throw new ArgumentOutOfRangeException("groupId");
            }
        }

        public int GetTroopsAmount(Dictionary<int, long> troops)
        {
            // Each count is cast to int before summing, and LINQ's int Sum throws
            // OverflowException if the total goes beyond the int range.
            return troops.Sum(troop => (int)troop.Value);
        }

        public Dictionary<long, Troops> GetAllianceTroopsInMySector(TroopsKindId kindId)
        {
            UserReadContext ucontext = UserReadContext.Current;

            var result = new Dictionary<long, Troops>();
            if (!ucontext.Alliance.HasAlliance)
            {
                return result;
            }

            // Allied troop units in this sector are filtered again by current membership, so
            // owners who are no longer members are skipped.
            var units = ucontext.Units.GetUnits(UnitFilterTypeId.Troops, UnitFilterStateId.InThisSector, UnitFilterOwnerId.Ally, TroopsOrderId.All);
            foreach (var unit in units)
            {
                if (ucontext.Alliance.Membership.GetMember(unit.OwnerUserId) == null)
                {
                    continue;
                }

                var knt = new Troops();
                bool out_of_best_effectiveness = true;
                // Only troop types of the requested kind are copied, and a unit adds an entry only
                // if at least one such type was found; types with no static data are ignored.
                foreach (var kvp in unit.TroopsPayload.Troops.CountByType)
                {
                    var type = StaticData.GetObjectType(kvp.Key);

                    if (type == null || type.TroopsInfo == null)
                    {
                        continue;
                    }

                    if (type.TroopsInfo.KindId != kindId)
                    {
                        continue;
                    }

                    out_of_best_effectiveness = false;
                    knt.CountByType[kvp.Key] = unit.TroopsPayload.Troops.CountByType[kvp.Key];
                }

                if (out_of_best_effectiveness == false)
                {
                    result.Add(unit.OwnerUserId, knt);
                }

            }

            return result;
        }

        public void GetTroopsQuestImplProgress(
            QuestCompletion completion, 
            out float progress,
            out string description,
            out double? totalLeftSeconds)
        {
            progress = 0;
            description = string.Empty;
            totalLeftSeconds = null;

            if (completion.ByTroops == null)
            {
                return;
            }

            QuestCompletionByTroops byTroops = completion.ByTroops;
            // Counted quests (more than one unit required) report built / required, for example 3
            // built of 10 gives 0.3 and "3 / 10". Single-unit quests report the matching factory
            // order's build progress instead.
            if (byTroops.CountRequired > 1)
            {
                // A negative CountBuilt means not yet computed. It is filled in from the current
                // troops and written back onto the completion, so later calls reuse it.
                if (byTroops.CountBuilt < 0)
                {
                    if (byTroops.StrictTypeMatch)
                    {
                        byTroops.CountBuilt = this.TroopsData.Troops.Get(byTroops.TroopsTypeId);
                    }
                    else
                    {
                        // Without strict matching, the regular and gold variants of the troop type
                        // both count.
                        byTroops.CountBuilt =
                            this.TroopsData.Troops.Get(byTroops.TroopsTypeId.ToRegular()) +
                            this.TroopsData.Troops.Get(byTroops.TroopsTypeId.ToGold());
                    }
                }

                progress = (float)byTroops.CountBuilt / byTroops.CountRequired;
                description = string.Format("{0} / {1}", byTroops.CountBuilt, byTroops.CountRequired);
            }
            else
            {
                var scene = this.GetTroopQuestSceneObject(completion);
                if (scene == null)
                {
                    return;
                }

                if (scene.ConstructionInfo.Progress.HasValue)
                {
                    // Construction progress is stored as a percentage and scaled to 0–1 here.
                    progress = scene.ConstructionInfo.Progress.Value / 100f;
                }

                if (!scene.ConstructionInfo.LeftTime.HasValue)
                {
                    return;
                }

                var leftTime = scene.ConstructionInfo.LeftTime.Value;
                // The time text is left empty at one second or less, but totalLeftSeconds is still
                // set.
                description = leftTime.TotalSeconds > 1 ? DateFormatHelper.GetDateTimeString(leftTime, DateFormatModes.Full, true, false) : string.Empty;
                totalLeftSeconds = scene.ConstructionInfo.LeftTime.Value.TotalSeconds;
            }
        }

        public TroopsOrder GetTroopQuestSceneObject(QuestCompletion completion)
        {
            if (completion == null || completion.ByTroops == null)
            {
                return null;
            }

            IEnumerable<TroopsOrder> workshops = this.Factory.Orders;

            // Returns the first factory order of the quest's troop type, or null when none is
            // queued.
            return workshops.FirstOrDefault(troop => troop.TypeId == (int)completion.ByTroops.TroopsTypeId);
        }

        public Troops CalculateResurrectionTroops(Troops losses, bool wonderResurrection = false)
        {
            // Wonder revival gives back the given losses object unchanged and skips the percent
            // reduction.
            if (wonderResurrection)
            {
                return losses;
            }

            var result = new Troops();
            // Only types whose regular variant has a resurrection price in the shop are included.
            foreach (var kvp in losses.CountByType.Where(kvp => User.Shop.GetResurrectionPrices().ContainsKey((int)((TroopsTypeId)kvp.Key).ToRegular())))
            {
                // The number of resurrected troops must be rounded according the general rules
                var count = (long)Math.Round((kvp.Value * StaticData.Current.ResurrectionData.LossesResurrectionPercents / 100.0), MidpointRounding.AwayFromZero);
                // The rounding goes away from zero, so 5 losses at 30% gives 1.5, which rounds to
                // 2. Types that round to 0 are left out.
                if (count != 0)
                {
                    result.AddTroops(kvp.Key, count);
                }
            }

            // Null is returned when nothing is left to revive, not an empty Troops.
            return result.CountByType.Any(kvp => kvp.Value > 0) ? result : null;
        }

        public DateTime GetExpirationDate(DateTime date, bool wonderResurrection = false)
        {
            // Wonder losses expire after a limit in hours and regular losses after a limit in
            // days, both counted from the given date.
            return wonderResurrection
                       ? date.AddHours(StaticData.Current.ResurrectionData.WonderBattleResurrectionHoursLimit)
                       : date.AddDays(StaticData.Current.ResurrectionData.TroopsResurrectionDaysLimit);
        }
    }
}
