/*
 * Answers read-only questions about the units (troop and trading movements) stored in the current
 * user's world data, and works out their speeds and travel times. The constructor takes several
 * data sections from the user's game data plus the user wrapper. Every query then scans
 * WorldData.Units, most of them comparing owner and target ids with AppModel.UserId, and returns a
 * list, dictionary, count, flag or single match without changing the data. GetUnits is the general
 * flag-driven filter that the sector troop counters build on. The public GetTimeSpan either
 * returns a fixed time or picks a fast-moving flag from the target and order, then divides
 * distance by speed and clamps the result with static limits.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Clan.Data;
using Assets.Model.Base.Gameplay.Locations;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Misc;
using Assets.Model.Base.Gameplay.Quests.DailyEvents.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units.Payloads;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Gameplay.Raids.Data;
using Assets.ViewModel.Base.Controls.MainScene.Map;

#endregion

namespace Assets.Model.Base.Gameplay.Units {
    /// <summary>
    /// Abstract base holding the query side over units; the event fields are public for other code
    /// to subscribe to or raise, and no method here raises them.
    /// </summary>
    public abstract class UnitWrapperReadOnly {
        #region Internal Enums

        public enum UnitSource {
            Default,
            BlackMarket,
            Hospital,
            NonBuyingSource,
            Mutation,
            UpgradableUnit,
            SuperHospital
        }

        #endregion

        #region Constants

        /// <summary>
        /// Raid locations at this level or lower get FastRaidLocationTime instead of a
        /// distance-based time: level 3 travels in 10 seconds, while level 4 goes through the
        /// fast-moving calculation.
        /// </summary>
        private const int FastRaidLocationMaxLevel = 3;
        /// <summary>
        /// Shared by all instances and named after the declaring type; ValidateTroopsPayload writes
        /// its errors here.
        /// </summary>
        protected static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly TimeSpan FastRaidLocationTime = TimeSpan.FromSeconds(10);
        /// <summary>
        /// Returned by the public GetTimeSpan whenever start and end positions are equal, before
        /// any speed is looked up.
        /// </summary>
        private static readonly TimeSpan SendOrReturnBunkerTime = TimeSpan.FromSeconds(10);
        /// <summary>
        /// Fixed travel time for a MissileStrike1 unit made only of shadow troops, whatever the
        /// distance.
        /// </summary>
        private static readonly TimeSpan FixedShadowMissileTimeMobile = TimeSpan.FromMinutes(3);
        /// <summary>
        /// Upper bound applied to any computed MissileStrike1 travel time.
        /// </summary>
        private static readonly TimeSpan MaxMissileTimeMobile = TimeSpan.FromMinutes(3);

        #endregion

        #region Fields

        /// <summary>
        /// These sections are assigned once in the constructor, each passed through MustBeUpdatable
        /// first, and are only read by the methods below.
        /// </summary>
        protected readonly UserWorldData WorldData;
        protected readonly KnownUsersData KnownUsersData;
        protected readonly UserAccount AccountData;
        protected readonly UserCommonData CommonData;
        protected readonly ConstructionData ConstructionData;
        protected readonly UserClanData ClanData;
        /// <summary>
        /// Source of raid locations, alliance membership, entity speed effects and normalized time
        /// used by the calculations.
        /// </summary>
        protected readonly UserWrapper User;
        public UserEvent OnMapPosChanged = new UserEvent("Units.OnMapPosChanged");
        public UserEvent<Unit> OnUnitAdded = new UserEvent<Unit>("Units.OnUnitAdded");
        public UserEvent<Unit> OnUnitRemoved = new UserEvent<Unit>("Units.OnUnitRemoved");
        public UserEvent<Unit> OnUnitStateChanged = new UserEvent<Unit>("Units.OnUnitStateChanged");
        public UserEvent OnRobberyCounterChanged = new UserEvent("Units.OnRobberyCounterChanged");
        public UserEvent OnMissileStrikeCounterChanged = new UserEvent("Units.OnMissileStrikeCounterChanged");

        #endregion

        #region Constructor

        /// <summary>
        /// Requires user.GameData to provide all six sections; the userWrapper is kept separately
        /// and used for raid, alliance, effects and time lookups.
        /// </summary>
        protected UnitWrapperReadOnly(User user, UserWrapper userWrapper) {
            WorldData = user.GameData.WorldData.MustBeUpdatable();
            KnownUsersData = user.GameData.KnownUsersData.MustBeUpdatable();
            AccountData = user.GameData.Account.MustBeUpdatable();
            CommonData = user.GameData.CommonData.MustBeUpdatable();
            ConstructionData = user.GameData.ConstructionData.MustBeUpdatable();
            ClanData = user.GameData.ClanData.MustBeUpdatable();
            User = userWrapper;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns a read-only wrapper over the live unit list, so callers see later changes to it
        /// but cannot add or remove units through it.
        /// </summary>
        public IEnumerable<Unit> Get() {
            return WorldData.Units.AsReadOnly();
        }

        #endregion

        #region Properties

        public int RobberyCounter {
            get { return WorldData.RobberyCounter; }
        }

        public int MissileStrikesCounter {
            get { return WorldData.MissileStrikesCounter; }
        }

        public DateTime LastDateVipRobCounterAdded {
            get { return WorldData.LastDateVipRobCounterAdded; }
        }

        public int CaravanQuantity {
            get { return ConstructionData.CaravanQuantity; }
        }

        public double CaravanCapacity {
            get { return ConstructionData.CaravanCapacity; }
        }

        public double CaravanSpeed {
            get { return ConstructionData.CaravanSpeed; }
        }

        public DateTime? NextAvailableRobberyDate {
            get { return WorldData.NextAvailableRobberyDate; }
        }

        public DateTime? NextAvailableMissileStrikeDate {
            get { return WorldData.NextAvailableMissileStrikeDate; }
        }

        /// <summary>
        /// Delegates to ConstructionData with the given read context.
        /// </summary>
        public int GetFreeCaravansCount(UserReadContext user) {
            return ConstructionData.GetFreeCaravansCount(user);
        }

        public DateTime AddRaidItemsTodayTime {
            get { return WorldData.AddRaidItemsTodayTime; }
        }

        public int TodayAddRaidItemsUsed {
            get { return WorldData.TodayAddRaidItemsUsed; }
        }

        /// <summary>
        /// Returns the first unit aimed at targetId with an Occupation order that is already in the
        /// target sector, or null when there is none.
        /// </summary>
        public Unit FindOccupantUnit(long targetId) {
            return WorldData.Units.Find(unit => unit.TargetUserId == targetId &&
                                                unit.TroopsPayload != null &&
                                                unit.TroopsPayload.Order == TroopsOrderId.Occupation &&
                                                unit.StateInTargetSector != null);
        }

        /// <summary>
        /// Matches this user's own Bunker unit that is present in this user's own sector; returns
        /// null if no such unit exists.
        /// </summary>
        public Unit FindInBunkerUnit() {
            return WorldData.Units.Find(unit => unit.StateInTargetSector != null &&
                                                unit.TroopsPayload != null &&
                                                unit.TroopsPayload.Order == TroopsOrderId.Bunker &&
                                                unit.OwnerUserId == AppModel.UserId &&
                                                unit.TargetUserId == AppModel.UserId &&
                                                unit.TargetTypeId == MapObjectTypeId.UserOrLocation);
        }

        /// <summary>
        /// With isHeroSquad false any present unit of that owner and target matches; with true the
        /// unit must also contain a hero.
        /// </summary>
        public Unit FindInSectorUnit(long ownerUserId, long targetUserId, bool isHeroSquad = false) {
            return WorldData.Units.Find(unit => unit.StateInTargetSector != null && unit.OwnerUserId == ownerUserId &&
                                                unit.TargetUserId == targetUserId && (!isHeroSquad || unit.ContainsHero));
        }

        /// <summary>
        /// Collects this user's units that are currently in their target sector, in list order; the
        /// list is empty, not null, when none match.
        /// </summary>
        public List<Unit> FindInSectorUnits() {
            var result = new List<Unit>();
            foreach(var unit in WorldData.Units) {
                if(unit.OwnerUserId != AppModel.UserId) {
                    continue;
                }

                if(unit.StateInTargetSector != null) {
                    result.Add(unit);
                }
            }

            return result;
        }

        /// <summary>
        /// Location targets are stored as negative TargetUserId values, so the key is negated: a
        /// target of -42 is keyed 42. If two units sit at one location, the later one in the list
        /// replaces the earlier.
        /// </summary>
        public Dictionary<long, Unit> FindInLocationUnits() {
            var result = new Dictionary<long, Unit>();
            foreach(var unit in WorldData.Units) {
                if(!unit.TargetIsLocation ||
                   unit.OwnerUserId != AppModel.UserId ||
                   unit.StateInTargetSector == null) {
                    continue;
                }

                result[-unit.TargetUserId] = unit;
            }

            return result;
        }

        /// <summary>
        /// One entry per occupying unit, so the same location id appears twice if two of this
        /// user's units occupy it; Math.Abs turns the negative location id into a positive one.
        /// </summary>
        public List<long> FindOccupatedLocationIds() {
            var result = new List<long>();
            foreach (var unit in WorldData.Units) {
                if (unit.OwnerUserId != AppModel.UserId ||
                   unit.StateInTargetSector == null ||
                   unit.TroopsPayload == null ||
                   unit.TroopsPayload.Order != TroopsOrderId.Occupation ||
                   !unit.TargetIsLocation) {
                    continue;
                }

                result.Add(Math.Abs(unit.TargetUserId));
            }

            return result;
        }

        /// <summary>
        /// Same occupation test as FindOccupatedLocationIds, but drops towers; the LocationNotes
        /// lookup runs last, so it is reached only for units that passed every earlier condition.
        /// </summary>
        public List<long> FindOccupatedMineIds()
        {
            var result = new List<long>();
            foreach (var unit in WorldData.Units)
            {
                if (unit.OwnerUserId != AppModel.UserId ||
                   unit.StateInTargetSector == null ||
                   unit.TroopsPayload == null ||
                   unit.TroopsPayload.Order != TroopsOrderId.Occupation ||
                   !unit.TargetIsLocation || AppModel.LocationNotes[-unit.TargetUserId].IsTower)
                {
                    continue;
                }

                result.Add(Math.Abs(unit.TargetUserId));
            }

            return result;
        }

        /// <summary>
        /// Picks this user's units still moving forward with an Occupation order towards a
        /// non-tower location, giving the ids of mines about to be occupied.
        /// </summary>
        public List<long> FindMineIdsIfUnitsAreGoingToIt()
        {
            var result = new List<long>();
            foreach (var unit in WorldData.Units)
            {
                if (unit.OwnerUserId != AppModel.UserId ||
                   !unit.TargetIsLocation ||
                   unit.TroopsPayload.Order != TroopsOrderId.Occupation ||
                   unit.StateMovingForward == null ||
                   AppModel.LocationNotes[-unit.TargetUserId].IsTower) 
                {
                    continue;
                }

                result.Add(Math.Abs(unit.TargetUserId));
            }

            return result;
        }

        /// <summary>
        /// Keyed by the positive location id; a later unit at the same location replaces an earlier
        /// one.
        /// </summary>
        public Dictionary<long, Unit> FindInOccupatedLocationUnits() {
            var result = new Dictionary<long, Unit>();
            foreach(var unit in WorldData.Units) {
                if(unit.OwnerUserId != AppModel.UserId ||
                   unit.StateInTargetSector == null ||
                   unit.TroopsPayload == null ||
                   unit.TroopsPayload.Order != TroopsOrderId.Occupation ||
                   !unit.TargetIsLocation) {
                    continue;
                }

                result[Math.Abs(unit.TargetUserId)] = unit;
            }

            return result;
        }

        /// <summary>
        /// Returns null, not an empty list, when no unit is visible, so callers must test for null;
        /// the list is created only on the first visible unit.
        /// </summary>
        public List<Unit> FindVisibleUnits() {
            List<Unit> result = null;
            foreach(var unit in WorldData.Units) {
                if(IsVisibleUnit(unit)) {
                    if(result == null) {
                        result = new List<Unit>();
                    }

                    result.Add(unit);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the first unit for which IsCorrespondingUnit accepts u, or null.
        /// </summary>
        public Unit GetUnit(Unit u) {
            return WorldData.Units.FirstOrDefault(uu => uu.IsCorrespondingUnit(u));
        }

        public Unit GetUnit(long id, long ownerId, long targetId, bool isShadow, MapPos ownerMapPos) {
            return WorldData.Units.FirstOrDefault(uu => uu.IsCorrespondingUnit(id,
                                                                               ownerId,
                                                                               targetId,
                                                                               isShadow,
                                                                               ownerMapPos));
        }

        /// <summary>
        /// targetId is the positive location id, matched against the negated TargetUserId of this
        /// user's location-bound units.
        /// </summary>
        public Unit GetUnitByTarget(long targetId)
        {
            return WorldData.Units.FirstOrDefault(u => u.OwnerUserId == AppModel.UserId &&
                u.TargetIsLocation && 
                -u.TargetUserId == targetId);
        }

        /// <summary>
        /// Finds a unit by the value of its GetCombinedId; returns null if none matches.
        /// </summary>
        public Unit GetUnit(long unitCombinedId) {
            return WorldData.Units.FirstOrDefault(u => u.GetCombinedId() == unitCombinedId);
        }

        /// <summary>
        /// Starts from every unit and removes one whenever a flag is missing from its filter: type
        /// flags remove trading or troop units, state flags remove incoming, outgoing or present
        /// units, owner flags remove own, ally or enemy units, and a specific order removes troop
        /// units with other orders. A unit is returned only if no step removed it.
        /// </summary>
        public List<Unit> GetUnits(
            UnitFilterTypeId unitType = UnitFilterTypeId.Any,
            UnitFilterStateId unitState = UnitFilterStateId.Any,
            UnitFilterOwnerId unitOwner = UnitFilterOwnerId.Any,
            TroopsOrderId troopsOrder = TroopsOrderId.All) {
            var result = new List<Unit>();

            foreach(var unit in WorldData.Units) {
                //наша разведка в чужом секторе незримая
                if (unit.OwnerUserId != AppModel.UserId && unit.TroopsPayload != null &&
                    unit.TroopsPayload.Order == TroopsOrderId.Intelligence) {
                    continue;
                }

                // Without the Trading flag, any unit carrying a trading payload is removed.
                if((unitType & UnitFilterTypeId.Trading) != UnitFilterTypeId.Trading && unit.TradingPayload != null) {
                    continue;
                }

                if((unitType & UnitFilterTypeId.Troops) != UnitFilterTypeId.Troops && unit.TroopsPayload != null) {
                    continue;
                }

                // Without Incoming, this user's units on the way back (moving or pending departure
                // back) are removed, as are non-bunker troops of any owner heading forward into
                // this user's sector.
                if((unitState & UnitFilterStateId.Incoming) != UnitFilterStateId.Incoming) {
                    if(unit.OwnerUserId == AppModel.UserId &&
                       (unit.StateMovingBack != null || unit.StatePendingDepartureBack != null)) {
                        continue;
                    }

                    //если вернется - ему там все равно не быть
                    if(unit.TargetUserId == AppModel.UserId &&
                       unit.StateMovingForward != null &&
                       unit.TroopsPayload != null &&
                       unit.TroopsPayload.Order != TroopsOrderId.Bunker) {
                        continue;
                    }
                }

                // Without Outgoing, and only for units not pending arrival, this user's
                // forward-moving units, non-bunker troops leaving this user's sector, and troops
                // supported by this user are removed.
                if((unitState & UnitFilterStateId.Outgoing) != UnitFilterStateId.Outgoing &&
                   unit.StatePendingArrival == null) {
                    if(unit.OwnerUserId == AppModel.UserId && unit.StateMovingForward != null) {
                        continue;
                    }

                    //еще ненайденные туда возвращаются. нам его тут быть не должно - мы его еще не покинули
                    if(unit.TargetUserId == AppModel.UserId &&
                       unit.StateMovingBack != null &&
                       unit.TroopsPayload != null &&
                       unit.TroopsPayload.Order != TroopsOrderId.Bunker) {
                        continue;
                    }

                    if(unit.TroopsPayload != null && unit.TroopsPayload.IsSupportedBy(AppModel.UserId)) {
                        continue;
                    }
                }

                // Without InThisSector, troop units already present in this user's sector are
                // removed; trading units present there are kept by this step.
                if((unitState & UnitFilterStateId.InThisSector) != UnitFilterStateId.InThisSector &&
                   unit.TargetUserId == AppModel.UserId && unit.StateInTargetSector != null &&
                   unit.TroopsPayload != null) {
                    continue;
                }

                // Without InOtherSector, any unit present in a sector other than this user's is
                // removed.
                if((unitState & UnitFilterStateId.InOtherSector) != UnitFilterStateId.InOtherSector &&
                   unit.TargetUserId != AppModel.UserId && unit.StateInTargetSector != null) {
                    continue;
                }

                if((unitOwner & UnitFilterOwnerId.ThisUser) != UnitFilterOwnerId.ThisUser &&
                   unit.OwnerUserId == AppModel.UserId) {
                    continue;
                }

                // Ally means another owner's trading unit, or another owner's Reinforcement troops
                // that this user does not support; foreign troops this user supports are removed
                // by neither this step nor the Enemy step.
                if((unitOwner & UnitFilterOwnerId.Ally) != UnitFilterOwnerId.Ally &&
                   unit.OwnerUserId != AppModel.UserId &&
                   (unit.TradingPayload != null ||
                    (unit.TroopsPayload != null && !unit.TroopsPayload.IsSupportedBy(AppModel.UserId) &&
                     unit.TroopsPayload.Order == TroopsOrderId.Reinforcement))) {
                    continue;
                }

                // Enemy means another owner's troops that this user does not support and whose
                // order is anything but Reinforcement.
                if((unitOwner & UnitFilterOwnerId.Enemy) != UnitFilterOwnerId.Enemy &&
                   unit.OwnerUserId != AppModel.UserId && unit.TroopsPayload != null &&
                   !unit.TroopsPayload.IsSupportedBy(AppModel.UserId) &&
                   unit.TroopsPayload.Order != TroopsOrderId.Reinforcement) {
                    continue;
                }

                // The order filter applies only to troop units, so trading units pass it;
                // TroopsOrderId.All turns it off.
                if(unit.TroopsPayload != null && troopsOrder != unit.TroopsPayload.Order &&
                   troopsOrder != TroopsOrderId.All) {
                    continue;
                }

                result.Add(unit);
            }

            return result;
        }

        /// <summary>
        /// Moving units of the given type, sorted by ArrivalTime ascending; units with no arrival
        /// time (or null entries) sort after all timed ones and compare equal to each other.
        /// List.Sort is not stable, so ties may reorder.
        /// </summary>
        public List<Unit> GetMovingUnitsSortedByArrivalTime(UnitFilterTypeId unitTipe) {
            var result = GetUnits(unitTipe,
                                  UnitFilterStateId.Moving,
                                  UnitFilterOwnerId.Any,
                                  TroopsOrderId.All);

            result.Sort((left, right) => {
                if(ReferenceEquals(left, right)) {
                    return 0;
                }

                bool leftHas = left != null && left.ArrivalTime != null;
                bool rightHas = right != null && right.ArrivalTime != null;
                if(leftHas && rightHas) {
                    return left.ArrivalTime.Value.CompareTo(right.ArrivalTime.Value);
                }

                return leftHas == rightHas ? 0 : (leftHas ? -1 : 1);
            });

            return result;
        }

        /// <summary>
        /// Checks cases in a fixed order: an all-shadow missile strike gets a fixed 3 minutes,
        /// equal positions get 10 seconds, low-level raid locations get 10 seconds, and otherwise
        /// the target and order decide whether the distance-based time is divided for fast
        /// movement. A MissileStrike1 result is finally capped at MaxMissileTimeMobile.
        /// </summary>
        public TimeSpan GetTimeSpan(
            Unit unit,
            MapPos from,
            MapPos to,
            bool includingBunkerTroops = false,
            bool isOwn = true) {

            //пусть любой отряд призраков летит со скоростью призрачной ракеты
            if(unit.TroopsPayload != null && unit.TroopsPayload.Troops != null &&
               unit.TroopsPayload.Troops.IsAllShadowTroops &&
               unit.TroopsPayload.Order == TroopsOrderId.MissileStrike1) {
                return FixedShadowMissileTimeMobile;
            }

            // Because this returns before GetSpeed, it also works for a unit with neither payload,
            // which GetSpeed would reject.
            if(from.Equals(to)) {
                return SendOrReturnBunkerTime;
            }

            var fastMoving = false;

            // An unknown raid location (null lookup) or one above level 3 travels with the
            // fast-moving reduction.
            if(unit.TargetTypeId == MapObjectTypeId.RaidLocation) {
                RaidLocation loc = User.Raid[unit.TargetUserId];
                if(loc != null && loc.Level <= FastRaidLocationMaxLevel)
                {
                    return FastRaidLocationTime;
                }
                fastMoving = true;
            }
            else if(unit.TargetTypeId == MapObjectTypeId.UserOrLocation) {
                // Caravans (no troops payload), reinforcements and returns move fast only towards
                // a friend, a clan member in Normal state, or an alliance member ranked below
                // Unknown while this user also ranks below Unknown.
                if(unit.TroopsPayload == null ||
                   (unit.TroopsPayload.Order == TroopsOrderId.Reinforcement ||
                    unit.TroopsPayload.Order == TroopsOrderId.Return)) {

                    //выполняем самую простую проверку, будем считать, что для авто в друзьях/семье или в твоем альянсе - значит ближайший
                    if (KnownUsersData.FriendUserIds != null)
                        fastMoving = KnownUsersData.FriendUserIds.Contains(unit.TargetUserId);
                    //запроса "знаешь ли ты этого юзера" может не быть
                    if (!fastMoving)
                        fastMoving = ClanData.Members.Exists(
                            m => m.UserId == unit.TargetUserId && m.State == ClanMemberState.Normal);
                    if ((!fastMoving) && User.Alliance.HasAlliance && User.Alliance.UserRankId!=null && User.Alliance.UserRankId < AllianceMemberRankId.Unknown)
                        fastMoving = User.Alliance.Membership.Members.Where(m => m.RankId < AllianceMemberRankId.Unknown).Select(m => m.UserId).Contains(unit.TargetUserId);
                }
                else if(unit.TargetIsLocation && unit.TroopsPayload.Order!=TroopsOrderId.MonsterAttack) {
                    fastMoving = true;
                }
            }

            // Speed comes from the unit's payload; the missile cap is applied after the min/max
            // clamping inside the helper.
            var result = GetTimeSpan(unit, from, to, fastMoving, includingBunkerTroops, isOwn);
            if (unit.TroopsPayload != null && unit.TroopsPayload.Order == TroopsOrderId.MissileStrike1 &&
                result > MaxMissileTimeMobile) result = MaxMissileTimeMobile;
            return result;
        }

        /// <summary>
        /// Looks up the unit's speed, then hands over to the static calculation.
        /// </summary>
        private TimeSpan GetTimeSpan(
            Unit unit,
            MapPos from,
            MapPos to,
            bool fastMoving,
            bool includingBunkerTroops,
            bool isOwn) {
            double speed = GetSpeed(unit, isOwn);

            return GetTimeSpan(from, to, speed, fastMoving, includingBunkerTroops);
        }

        /// <summary>
        /// Time in minutes is distance divided by speed times TroopsMovementAccelerationCoef.
        /// Example: distance 100, speed 5, coef 2 gives 10 minutes; bunker troops add 15 seconds
        /// for 10:15. The maximum cap comes before the fast division by 24 (10:15 becomes about
        /// 25.6 seconds), and the minimum floor comes last, so fast units can never drop below it.
        /// </summary>
        private static TimeSpan GetTimeSpan(MapPos from, MapPos to, double speed, bool fastMoving, bool includingBunkerTroops) {
            double distance = GetDistance(from, to);
            speed *= StaticData.Current.TroopsMovementAccelerationCoef;

            var result = TimeSpan.FromMinutes(distance / speed);

            if (includingBunkerTroops) {
                result = result.Add(TimeSpan.FromSeconds(15));
            }

            if(result.TotalMinutes > StaticData.Current.TroopsMovementMaxTimeMinutes) {
                result = TimeSpan.FromMinutes(StaticData.Current.TroopsMovementMaxTimeMinutes);
            }

            if(fastMoving) {
                result = new TimeSpan(result.Ticks / 24);
            }

            if(result.TotalMinutes < StaticData.Current.TroopsMovementMinTimeMinutes) {
                result = TimeSpan.FromMinutes(StaticData.Current.TroopsMovementMinTimeMinutes);
            }

            return result;
        }

        /// <summary>
        /// Wraps both positions as MapPosStruct with 0 as the second argument and uses the struct
        /// overload.
        /// </summary>
        public static double GetDistance(MapPos pos1, MapPos pos2) {
            return GetDistance(new MapPosStruct(pos1, 0), new MapPosStruct(pos2, 0));
        }

        /// <summary>
        /// Plain Euclidean distance in map units: from (0,0) to (3,4) gives 5.
        /// </summary>
        public static double GetDistance(MapPosStruct pos1, MapPosStruct pos2) {
            double subtractX = pos2.X - pos1.X;
            double subtractY = pos2.Y - pos1.Y;

            return Math.Sqrt(subtractX * subtractX + subtractY * subtractY);
        }


        /// <summary>
        /// A trading payload is checked first, so it decides the speed if present; a unit with
        /// neither payload raises ArgumentException.
        /// </summary>
        public double GetSpeed(Unit unit, bool isOwn) {
            if(unit.TradingPayload != null) {
                return GetSpeed(unit.TradingPayload, isOwn);
            }

            if(unit.TroopsPayload != null) {
                return User.EntityEffects.GetSpeed(unit.TroopsPayload, isOwn);
            }
            throw new ArgumentException("unit");
        }

        /// <summary>
        /// Called with isOwn as applyDailyEvent, so only own caravans get their CaravanSpeed scaled
        /// by the CaravansSpeed daily event.
        /// </summary>
        public double GetSpeed(TradingPayload payload, bool applyDailyEvent) {
            var speed = applyDailyEvent ? AppModel.DailyEvents.ScaleForEvent(DailyEventContentId.CaravansSpeed, payload.CaravanSpeed) : payload.CaravanSpeed;
            return speed;
        }

        /// <summary>
        /// Adds up all values in a troop type to count map; each long count is narrowed to int
        /// before it is added.
        /// </summary>
        public int GetTroopsAmount(Dictionary<int, long> troopsDictionary) {
            var result = 0;
            foreach(var troopsEntry in troopsDictionary) {
                result += (int)troopsEntry.Value;
            }

            return result;
        }

        /// <summary>
        /// Counts every ally troop present in this user's sector; units failing
        /// ValidateTroopsPayload are logged and skipped.
        /// </summary>
        public int GetAllyTroopsInSectorAmount() {
            var result = 0;
            List<Unit> allyTroopsUnits = GetUnits(UnitFilterTypeId.Troops,
                                                  UnitFilterStateId.InThisSector,
                                                  UnitFilterOwnerId.Ally);

            if(allyTroopsUnits.Count == 0) {
                return result;
            }

            foreach(var unit in allyTroopsUnits) {
               if(!ValidateTroopsPayload(unit)) {
                   continue;
               }

                var countByTypes = unit.TroopsPayload.Troops.CountByType;
                foreach(var t in countByTypes) {
                    result += (int)t.Value;
                }
            }

            return result;
        }

        /// <summary>
        /// Merges per-type counts across the selected units: {1:10} and {1:5, 2:3} give {1:15,
        /// 2:3}; an empty dictionary comes back when nothing matches.
        /// </summary>
        public Dictionary<int, long> GetTroopsScoreInSector(UnitFilterOwnerId unitFilter, TroopsOrderId type) {
            var result = new Dictionary<int, long>();
            List<Unit> allyTroopsUnits = GetUnits(UnitFilterTypeId.Troops,
                                                  UnitFilterStateId.InThisSector,
                                                  unitFilter, type);

            if(allyTroopsUnits.Count == 0) {
                return result;
            }

            foreach(var unit in allyTroopsUnits) {
            if(!ValidateTroopsPayload(unit)) {
                   continue;
               }
                var countByTypes = unit.TroopsPayload.Troops.CountByType;
                foreach (var t in countByTypes) {
                    if (result.ContainsKey(t.Key))
                        result[t.Key] += t.Value;
                    else result.Add(t.Key, t.Value);
                }
            }

            return result;
        }
        
        /// <summary>
        /// Reads the location's own unit list rather than this user's; a null location gives 0, and
        /// onlyThisUser keeps only this user's present units.
        /// </summary>
        public int GetAllyTroopsInEmitterAmount(Location location, bool onlyThisUser) {
            var result = 0;
            if(location == null) {
                return result;
            }
                        
            var units = location.GameData.WorldData.Units.Where(unit => {
                if (unit.StateInTargetSector == null) return false;
                return onlyThisUser ? unit.OwnerUserId == AppModel.UserId : true;
            }).ToList();
            if (units.Count == 0) {
                return result;
            }

            for(var i = 0; i < units.Count; i++) {
                var unit = units[i];
                if(!ValidateTroopsPayload(unit)) {
                    continue;
                }

                // Uses the payload's TotalCount, narrowed to int, rather than summing CountByType.
                result += (int)unit.TroopsPayload.TotalCount;
            }

            return result;
        }

        /// <summary>
        /// Sums troop counts of this user's Bunker units present in this user's sector; unlike the
        /// ally counters, payloads are not validated first.
        /// </summary>
        public int GetTroopsInBunkerAmount() {
            var bunkerTroopsInfos = GetUnits(UnitFilterTypeId.Troops,
                                                  UnitFilterStateId.InThisSector,
                                                  UnitFilterOwnerId.ThisUser,
                                                  TroopsOrderId.Bunker);
            var result = 0;

            for(var i = 0; i < bunkerTroopsInfos.Count; i++) {
                result += GetTroopsAmount(bunkerTroopsInfos[i].TroopsPayload.Troops.CountByType);
            }

            return result;
        }


        /// <summary>
        /// One unit may carry several caravans, so the count adds NumberOfCaravans: units of 3 and
        /// 2 give 5.
        /// </summary>
        public int GetMovingCaravansCount()
        {
            var count = 0;
            foreach (Unit unit in GetMovingCaravans())
            {
                count += unit.TradingPayload.NumberOfCaravans;
            }
            return count;
        }

        /// <summary>
        /// Lazy query over the live list, evaluated on each enumeration; own trading units moving
        /// either way or being cancelled.
        /// </summary>
        public IEnumerable<Unit> GetMovingCaravans()
        {
            return WorldData.Units.Where(u => u.OwnerUserId == AppModel.UserId && u.TradingPayload != null &&
                (u.StateMovingBack != null || u.StateMovingForward != null || u.StateCanceling != null));
        }

        /// <summary>
        /// Counts trading units of any owner whose target is this user and which are moving or
        /// being cancelled.
        /// </summary>
        public int GetForeignCaravansCount()
        {
            return WorldData.Units.Count(u => u.TargetUserId == AppModel.UserId && u.TradingPayload != null &&
                (u.StateMovingBack != null || u.StateMovingForward != null || u.StateCanceling != null));
        }

        public int GetMovingAttacksCount()
        {
            return GetMovingAttacks().Count();
        }

        /// <summary>
        /// This user's troop units heading out or being cancelled, leaving out bunker and
        /// reconnaissance orders, units aimed at this user's own id and units with target 0.
        /// </summary>
        public IEnumerable<Unit> GetMovingAttacks()
        {
            return WorldData.Units.Where(u => u.OwnerUserId == AppModel.UserId && u.TroopsPayload != null &&
                    u.TroopsPayload.Order != TroopsOrderId.Bunker && u.TroopsPayload.Order != TroopsOrderId.Intelligence &&
                    u.OwnerUserId != u.TargetUserId && u.TargetUserId != 0 &&
                    (u.StateMovingForward != null || u.StateCanceling != null));
        }

        public int GetIncomingTroopsCount()
        {
            return GetIncomingTroops().Count();
        }

        /// <summary>
        /// Other owners' troops heading to this user, or being cancelled, with a robbery,
        /// occupation, reinforcement or missile order.
        /// </summary>
        public IEnumerable<Unit> GetIncomingTroops()
        {
            return WorldData.Units.Where(u => u.OwnerUserId != AppModel.UserId && u.TargetUserId == AppModel.UserId &&
                u.TroopsPayload != null &&
                (u.TroopsPayload.Order == TroopsOrderId.Robbery || u.TroopsPayload.Order == TroopsOrderId.Occupation || u.TroopsPayload.Order == TroopsOrderId.Reinforcement || u.TroopsPayload.Order == TroopsOrderId.MissileStrike1) &&
                (u.StateMovingForward != null || u.StateCanceling != null));
        }

        /// <summary>
        /// Counts other owners' moving or cancelling reinforcements regardless of their target.
        /// </summary>
        public int GetMovingReinforcementCount()
        {
            return WorldData.Units.Count(u => u.OwnerUserId != AppModel.UserId && u.TroopsPayload != null &&
                u.TroopsPayload.Order == TroopsOrderId.Reinforcement && (u.StateMovingForward != null || u.StateCanceling != null));
        }

        public int GetMovingReconCount()
        {
            return GetMovingRecon().Count();
        }

        /// <summary>
        /// This user's reconnaissance units heading out or being cancelled.
        /// </summary>
        public IEnumerable<Unit> GetMovingRecon()
        {
            return WorldData.Units.Where(u => u.OwnerUserId == AppModel.UserId && u.TroopsPayload != null &&
                u.TroopsPayload.Order == TroopsOrderId.Intelligence && (u.StateMovingForward != null || u.StateCanceling != null));
        }

        /// <summary>
        /// Like the attack queries but limited to emitter and user/location targets, three orders,
        /// and also keeping units pending arrival.
        /// </summary>
        public IEnumerable<Unit> GetMovingUnitsExcludeRaidLocations() {
            return WorldData.Units.Where(u => u.OwnerUserId == AppModel.UserId && u.TroopsPayload != null &&
                (u.TargetTypeId==MapObjectTypeId.Emitter || u.TargetTypeId==MapObjectTypeId.UserOrLocation) &&
                (u.TroopsPayload.Order == TroopsOrderId.Intelligence || u.TroopsPayload.Order == TroopsOrderId.Robbery ||
                 u.TroopsPayload.Order == TroopsOrderId.Occupation) &&
                (u.StateMovingForward != null || u.StateCanceling != null||u.StatePendingArrival!=null));
        }

        /// <summary>
        /// With no flow record for the user a fresh one is used. Robbing is allowed while the flow
        /// value at normalized time stays below the limit, sending while it stays above the negated
        /// limit: with a limit of 1000, 1000 blocks robbing and -1000 blocks sending.
        /// </summary>
        public bool CanRobResources(long userId)
        {
            var resourceFlow = GetResourcesFlow(userId) ?? new UserResourceFlow {UserId = userId};                      
            var resourcesFlowLimit = StaticData.Current.KnownUsersData.UserResourcesFlowLimit;
            return resourceFlow.GetResources(User.Normalization.Time) < resourcesFlowLimit;
        }

        public bool CanSendResources(long userId) {
            var resourceFlow = GetResourcesFlow(userId) ?? new UserResourceFlow {UserId = userId};
            double resourcesFlowLimit = StaticData.Current.KnownUsersData.UserResourcesFlowLimit;
            return resourceFlow.GetResources(User.Normalization.Time) > -resourcesFlowLimit;
        }

        /// <summary>
        /// True if any unit owned by User.User.Id carries a MonsterAttack order; neither
        /// ContainsHero nor the unit's state is checked.
        /// </summary>
        public bool IsHeroUnitInteractingMonster() {
            int heroUnitsCount = Get().Count(unit => unit.OwnerUserId == User.User.Id &&
                                                     unit.TroopsPayload != null &&
                                                     unit.TroopsPayload.Order ==
                                                     TroopsOrderId.MonsterAttack);
            return heroUnitsCount > 0;
        }

        /// <summary>
        /// Returns the flow record for the user, or null when there is none.
        /// </summary>
        protected UserResourceFlow GetResourcesFlow(long userId) {
            return WorldData.ResourcesFlow.FirstOrDefault(resourceFlow => resourceFlow.UserId == userId);
        }

        public bool IsHeroMovesToBunker() {
            return IsHeroMovedHelper(true);
        }

        public bool IsHeroMovesFromBunker() {
            return IsHeroMovedHelper(false);
        }

        /// <summary>
        /// toBunker selects units moving forward to the bunker, otherwise units moving back; the
        /// result is true if any such own Bunker unit contains a hero.
        /// </summary>
        private bool IsHeroMovedHelper(bool toBunker) {
            var waitingForReturn =
                WorldData.Units.Where(
                    u => u.OwnerUserId == AppModel.UserId && u.TroopsPayload != null &&
                         u.TroopsPayload.Order == TroopsOrderId.Bunker && (toBunker ? u.StateMovingForward != null : u.StateMovingBack != null))
                         .FirstOrDefault(unit => unit.ContainsHero);
            return (waitingForReturn != null);
        }

        /// <summary>
        /// Uses &gt;=, so sending exactly the daily limit already counts as reached.
        /// </summary>
        public bool ReachedTotalDailyResourceCaravansLimit() {
            StaticKnownUsersData staticKnownUsersData = StaticData.Current.KnownUsersData;
            return WorldData.ResourceCaravansSentToday >= staticKnownUsersData.ResourceCaravansTotalDailyLimit;
        }

        #endregion

        #region Service methods

        /// <summary>
        /// A unit is visible only while moving forward or back, not to a raid location, and with a
        /// troops order among the six listed; present, pending and trading units never are.
        /// </summary>
        private static bool IsVisibleUnit(Unit unit) {
            if(unit.StateMovingBack == null && unit.StateMovingForward == null) {
                return false;
            }

            if(unit.TargetTypeId == MapObjectTypeId.RaidLocation) {
                return false;
            }

            if(unit.TroopsPayload == null) {
                return false;
            }

            switch(unit.TroopsPayload.Order) {
                case TroopsOrderId.Robbery:
                case TroopsOrderId.Occupation:
                case TroopsOrderId.Reinforcement:
                case TroopsOrderId.Return:
                case TroopsOrderId.MissileStrike1:
                case TroopsOrderId.MonsterAttack:
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Logs one error naming the first missing level (unit, payload or troops) and returns
        /// false so callers skip that unit.
        /// </summary>
        private static bool ValidateTroopsPayload(Unit unit) {
            if(unit == null) {
                Log.Error("Unit is null");
                return false;
            }

            if(unit.TroopsPayload == null) {
                Log.Error("TroopsPayload is null");
                return false;
            }

            if(unit.TroopsPayload.Troops == null) {
                Log.Error("TroopsPayload.Troops is null");
                return false;
            }

            return true;
        }

        #endregion

        
    }
}
