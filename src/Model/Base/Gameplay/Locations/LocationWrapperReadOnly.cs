/*
 * Holds the client's cache of full Location objects and the latest radar result, and derives mine,
 * artifact, tower and antigen transfer figures from location data, static game data and server
 * time. Most mine helpers build on a few primitives. Last collection time falls back to occupation
 * start, and stop time is TimeFound plus the mine's lifetime. Current collection time is the
 * earlier of now and stop time, so accumulation freezes once the mine expires. Overloads taking a
 * LocationNote read MineInfo instead of GameData.MineData, and the derived LocationWrapper is what
 * fills the cache.
 */
using System;
using System.Linq;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Locations.Mines;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.SectorScene;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Gameplay.Users.Notes;
using Json;

namespace Assets.Model.Base.Gameplay.Locations
{
    public abstract class LocationWrapperReadOnly
    {
        public static readonly TimeSpan UpdateTimeOut = TimeSpan.FromMinutes(15);

        /// <summary>
        /// Account of the user given to the constructor; here only its Level is read, to pick the
        /// tower update limit.
        /// </summary>
        protected UserAccount AccountData;

        protected SectorWrapper Sector;

        public UserEvent RadarLocationLoaded  = new UserEvent("LocationWrapper.RadarLocationLoaded");
        public UserEvent LocationsChanged  = new UserEvent("LocationWrapper.LocationsChanged");

        protected LocationWrapperReadOnly(User user, SectorWrapper sector)
        {
      
            AccountData = UpdatableUtils.MustBeUpdatable(user.GameData.Account);
            // CachedRadarLocationsIds is not set here and stays null until the first radar update.
            CachedLocations = new System.Collections.Generic.List<Location>();
            Sector = sector;
            CachedRadarLevel=0;
        }

        public Location this[long locationId]
        {
            // Linear scan by Id that returns null when no cached location matches;
            // FindInSectorUnit and GetUnitsOnLocation pass that null on.
            get { return CachedLocations.FirstOrDefault(l => l.Id == locationId); }
        }

        public System.Collections.Generic.List<Location> CachedLocations { get; private set; }

        public int CachedRadarLevel { get; protected set; }

        public System.Collections.Generic.List<long> CachedRadarLocationsIds { get; protected set; }

        public DateTime LastUpdate { get; protected set; }

        /// <summary>
        /// Returns null when the location id is not in the cache.
        /// </summary>
        public Unit FindInSectorUnit(long locationId, long ownerId, long targetId, bool isHeroSquad = false)
        {
            Location location = this[locationId];
            if (location == null)
                return null;
            return FindInSectorUnit(location, ownerId, targetId, isHeroSquad);
        }

        public Unit FindInSectorUnit(Location location, long ownerId, long targetId, bool isHeroSquad = false)
        {            
            // Picks the first unit present in the target sector whose owner and target ids match
            // and that targets a user or location. With isHeroSquad true, the unit must also
            // contain a hero. List.Find gives null when nothing matches.
            return location.GameData.WorldData.Units.Find(u => u.StateInTargetSector != null && u.OwnerUserId == ownerId && u.TargetUserId == targetId && u.TargetTypeId == MapObjectTypeId.UserOrLocation && (!isHeroSquad || u.ContainsHero));
        }

        /// <summary>
        /// Computes the amount accrued up to the location's NormalizationTime rather than now,
        /// minus hours past the mine's lifetime, clamped to 0..CollectedResourceLimit. Example:
        /// ResourceTotal 2400 over 10 days gives 10 per hour. With NormalizationTime 288 hours
        /// after TimeFound, the delay is 288 - 240 = 48 hours, so a last collection at hour 200
        /// yields (88 - 48) * 10 = 400 before the cap.
        /// </summary>
        public Resources GetMinedResources(Location location)
        {
            MineType mineType = StaticData.Current.MineData.GetMineType(location.GameData.MineData.TypeId);

            if (mineType.ResourceType.HasValue)
            {
                // Needs OccupationStartTime when the mine has never been collected; reading Value
                // of a null one throws.
                DateTime startCalc = location.GameData.MineData.LastCollectionTime ?? location.GameData.OccupationStartTime.Value;

                double timeElapsedHours = (location.GameData.NormalizationTime - startCalc).TotalHours;
                double timeElapsedWithoutDelayHours = (location.GameData.NormalizationTime - location.GameData.MineData.TimeFound).TotalHours;
                double timeDelayHours = timeElapsedWithoutDelayHours - location.GameData.MineData.TimeToLiveDays * 24;
                if (timeDelayHours < 0)
                    timeDelayHours = 0;

                double productionPerHour = location.GameData.MineData.ResourceTotal / location.GameData.MineData.TimeToLiveDays / 24;
                double unloadedAmount = (timeElapsedHours - timeDelayHours) * productionPerHour;
                if (unloadedAmount > location.GameData.MineData.CollectedResourceLimit)
                    unloadedAmount = location.GameData.MineData.CollectedResourceLimit;
                else if (unloadedAmount < 0)
                    unloadedAmount = 0;

                return Resources.FromType(mineType.ResourceType.Value, unloadedAmount);
            }

            // Reached for mine types that have no resource type.
            throw new ArgumentException("not mine");
        }

        public int GetTowerUpdateLimit()
        {
            // Accounts below level 50 use one limit; level 50 and above use the other.
            if (AccountData.Level < 50)
                return StaticData.Current.AllianceData.MaximumTowerUpdatesBelow50Level;
            return StaticData.Current.AllianceData.MaximumTowerUpdatesAbove50Level;
        }

        /// <summary>
        /// Gives what the mine will still produce from now until its stop time at the hourly rate,
        /// e.g. 30 hours left at 10 per hour gives 300, and zero once the mine has expired.
        /// </summary>
        public double GetMineRemainingResources(Location location)
        {
            var utcNow = AppModel.ServerTime.UtcNow;
            DateTime stopTime = GetMineStopTime(location);

            if (stopTime <= utcNow)
                return 0;

            double diffHours = (stopTime - utcNow).TotalHours;

            double resourcePerHour = GetMineResourcePerHour(location);

            return diffHours * resourcePerHour;
        }

        /// <summary>
        /// Same computation from a note's MineInfo, for mines known only by their note.
        /// </summary>
        public double GetMineRemainingResources(LocationNote location)
        {
            var utcNow = AppModel.ServerTime.UtcNow;
            DateTime stopTime = GetMineStopTime(location);

            if (stopTime <= utcNow)
                return 0;

            double diffHours = (stopTime - utcNow).TotalHours;

            double resourcePerHour = GetMineResourcePerHour(location);

            return diffHours * resourcePerHour;
        }

        /// <summary>
        /// With a non-zero buffer limit, this is the share of the limit already collected, in
        /// percent. With no limit, it is progress toward 24 hours since last collection or
        /// occupation start, which is not capped and passes 100 after a day.
        /// </summary>
        public double GetMineResourceBufferFilledPercent(Location location)
        {
            LocationGameData gameData = location.GameData;

            if (Math.Abs(gameData.MineData.CollectedResourceLimit) > 0.0001)
                return GetMineResourceCollected(location) * 100 / gameData.MineData.CollectedResourceLimit;

            if (gameData.MineData.LastCollectionTime.HasValue)
                return (AppModel.ServerTime.UtcNow - gameData.MineData.LastCollectionTime.Value).TotalHours * 100 / 24;

            return (AppModel.ServerTime.UtcNow - gameData.OccupationStartTime.Value).TotalHours * 100 / 24;
        }

        /// <summary>
        /// Hours since last collection as a percent of the collection period, capped at 100; e.g. 6
        /// of 12 hours gives 50.
        /// </summary>
        public double GetMineResourceFilledPercent(Location location)
        {
            var percent = GetMineHoursAfterLastCollection(location) * 100 / GetMineCollectionPeriodHours(location);
            return percent > 100 ? 100 : percent;
        }

        /// <summary>
        /// Hours since last collection, counted only up to stop time, times the hourly rate, then
        /// clamped to 0..CollectedResourceLimit.
        /// </summary>
        public double GetMineResourceCollected(Location location)
        {
            LocationGameData gameData = location.GameData;
            double diffHours = GetMineHoursAfterLastCollection(location);
            double resourcePerHour = GetMineResourcePerHour(location);
            double collectedResource = diffHours * resourcePerHour;

            if (collectedResource > gameData.MineData.CollectedResourceLimit)
                collectedResource = gameData.MineData.CollectedResourceLimit;
            else if (collectedResource < 0)
                collectedResource = 0;

            return collectedResource;
        }

        /// <summary>
        /// Spreads ResourceTotal evenly over the lifetime: 2400 over 10 days is 2400 / 10 / 24 = 10
        /// per hour.
        /// </summary>
        public double GetMineResourcePerHour(Location location)
        {
            LocationGameData gameData = location.GameData;
          
            return gameData.MineData.ResourceTotal / gameData.MineData.TimeToLiveDays / 24;
        }

        public double GetMineResourcePerHour(LocationNote location)
        {
            return location.MineInfo.ResourceTotal / location.MineInfo.TimeToLiveDays / 24;
        }

        /// <summary>
        /// Ends at stop time for expired mines, so the hours stop growing once the mine is dead.
        /// </summary>
        public double GetMineHoursAfterLastCollection(Location location)
        {
            DateTime currentCollectionTime = GetMineCurrentCollectionTime(location);
            DateTime lastCollectionTime = GetMineLastCollectionTime(location);
            return (currentCollectionTime - lastCollectionTime).TotalHours;
        }

        /// <summary>
        /// The moment the buffer fills, i.e. last collection plus one collection period, but never
        /// later than the stop time.
        /// </summary>
        public DateTime GetMineNextMaxCollectionTime(Location location)
        {
            DateTime lastCollectionTime = GetMineLastCollectionTime(location);
            DateTime nextMaxCollectionHazyTime = lastCollectionTime + TimeSpan.FromHours(GetMineCollectionPeriodHours(location));
            DateTime stopTime = GetMineStopTime(location);
            return stopTime < nextMaxCollectionHazyTime ? stopTime : nextMaxCollectionHazyTime;
        }

        /// <summary>
        /// Artifact mines have a fixed 24 hour period; other mines take as long as filling the
        /// buffer at the hourly rate, e.g. a limit of 120 at 10 per hour gives 12 hours.
        /// </summary>
        public double GetMineCollectionPeriodHours(Location location)
        {
            LocationGameData gameData = location.GameData;
            MineType mineType = StaticData.Current.MineData.GetMineType(gameData.MineData.TypeId);
            if (mineType.Kind == MineKindId.Artifact)
                return 24;

            var resourcePerHour = GetMineResourcePerHour(location);
            return (gameData.MineData.CollectedResourceLimit / resourcePerHour);
        }

        /// <summary>
        /// Earliest next collection, which is last collection plus the mine's
        /// CollectionTimeDelayHours; unlike GetMineNextMaxCollectionTime, it is not capped at stop
        /// time.
        /// </summary>
        public DateTime GetMineNextCollectionTime(Location location)
        {
            LocationGameData gameData = location.GameData;
            DateTime lastCollectionTime = GetMineLastCollectionTime(location);
            DateTime nextCollectionHazyTime = lastCollectionTime + TimeSpan.FromHours(gameData.MineData.CollectionTimeDelayHours);
            return nextCollectionHazyTime;
        }

        public DateTime GetMineLastCollectionTime(Location location)
        {
            LocationGameData gameData = location.GameData;
            DateTime lastCollectionTime = gameData.MineData.LastCollectionTime ?? gameData.OccupationStartTime.Value;
            return lastCollectionTime;
        }

        public DateTime GetMineCurrentCollectionTime(Location location)
        {
            var utcNow = AppModel.ServerTime.UtcNow;
            var stopTime = GetMineStopTime(location);
            return stopTime < utcNow ? stopTime : utcNow;
        }

        public DateTime GetMineCurrentCollectionTime(LocationNote location)
        {
            var utcNow = AppModel.ServerTime.UtcNow;
            var stopTime = GetMineStopTime(location);
            return stopTime < utcNow ? stopTime : utcNow;
        }

        public DateTime GetMineStopTime(Location location)
        {
            LocationGameData gameData = location.GameData;
            var stopTime = gameData.MineData.TimeFound + TimeSpan.FromDays(gameData.MineData.TimeToLiveDays);
            return stopTime;
        }

        public DateTime GetMineStopTime(LocationNote location)
        {
            return location.MineInfo.TimeFound + TimeSpan.FromDays(location.MineInfo.TimeToLiveDays);
        }

        /// <summary>
        /// Non-artifact mines give 0. Otherwise the chance grows linearly to 100 over 24 hours
        /// since the last collection and is truncated to an integer, e.g. 6 hours gives 25. It uses
        /// the current time without the stop time cap.
        /// </summary>
        public int GetArtifactIssueProbabilityPercents(Location location)
        {
            LocationGameData gameData = location.GameData;
            MineType mineType = StaticData.Current.MineData.GetMineType(gameData.MineData.TypeId);

            if (mineType.Kind != MineKindId.Artifact)
                return 0;

            DateTime lastCollectionTime = GetMineLastCollectionTime(location);
            DateTime currentTime = AppModel.ServerTime.UtcNow;
            double currentHazyHours = (currentTime - lastCollectionTime).TotalHours;
            return (int)(Math.Min(1, currentHazyHours * 1 / 24) * 100);
        }

        /// <summary>
        /// Each of these remaining-time helpers subtracts server now from a target time, so the
        /// result turns negative once that time has passed, and the value returned is never null.
        /// </summary>
        public TimeSpan? GetLeftMineStopTime(Location location)
        {
            return GetMineStopTime(location) - AppModel.ServerTime.UtcNow;
        }

        public TimeSpan? GetMineLeftMaxCollectionTime(Location location)
        {
            return GetMineNextMaxCollectionTime(location) - AppModel.ServerTime.UtcNow;
        }

        public TimeSpan? GetMineLeftNextCollectionTime(Location location)
        {
            return GetMineNextCollectionTime(location) - AppModel.ServerTime.UtcNow;
        }

        /// <summary>
        /// True after at least 12 hours since the last collection, a fixed threshold that does not
        /// depend on the mine's collection period.
        /// </summary>
        public bool CheckLastMaxCollectionTime(Location location)
        {
            return GetMineHoursAfterLastCollection(location) >= 12;// hardcode
        }

        /// <summary>
        /// Returns antigen scaled by the penalty rate, or all of it when the rate reaches 1 or
        /// more.
        /// </summary>
        public double GetAntigenTransferPenalty(double antigen, double distance, int sourceLevel, int destLevel)
        {
            double rate = GetAntigenTransferPenaltyRate(distance, sourceLevel, destLevel);
            return rate >= 1 ? antigen : antigen * rate;
        }

        /// <summary>
        /// The rate is a per-distance-step penalty plus a per-level penalty for sending to a higher
        /// level tower. Example: a step of 100 and distance 250 give index 2, and source level 3 to
        /// destination 5 adds 2 times the per-level value. Distances beyond the table return 1, the
        /// full amount.
        /// </summary>
        public double GetAntigenTransferPenaltyRate(double distance, int sourceLevel, int destLevel)
        {
            StaticTowerData data = StaticData.Current.TowerData;

            var distanceIndex = (int)(distance / data.AntigenTransferDistanceStep);
            if (distanceIndex >= data.AntigenTransferPenaltyForDistanceSteps.Length)
            {
                return 1;
            }
            double distancePenalty = data.AntigenTransferPenaltyForDistanceSteps[distanceIndex];
            double towerLevelPenalty = destLevel <= sourceLevel ? 0 : (destLevel - sourceLevel) * data.AntigenTransferPenaltyPerTowerLevel;

            double res = distancePenalty + towerLevelPenalty;
            return res;
        }

        /// <summary>
        /// Returns the location's own unit list, or null when the id is not cached.
        /// </summary>
        public System.Collections.Generic.List<Unit> GetUnitsOnLocation(long locationId)
        {
            Location location = this[locationId];
            if (location == null)
                return null;

            return location.GameData.WorldData.Units;
        }
    }
}
