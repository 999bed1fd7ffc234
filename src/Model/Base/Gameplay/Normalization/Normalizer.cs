/*
 * Brings a user's game state up to a target time. In Full mode it repeatedly takes the earliest
 * event due at or before the target from all normalizable objects and processes it, advancing the
 * user's normalization time. Once no event is left, a final event covers the rest of the interval.
 * Light mode skips object events and runs only an NEventLight accrual. SetMode saves the account,
 * normalization time and local storages when entering Light, and puts them back on leaving, so
 * light-mode results can be discarded. The snapshot is held in static fields, so only one exists
 * at a time.
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Common.Logging;

namespace Assets.Model.Base.Gameplay.Normalization
{
    /// <summary>
    /// Carries a sector's computed limits and hourly rates between the resource calculation and the
    /// caching done by NEventLight.
    /// </summary>
    public class SectorResources
    {
        public Common.Resources Limit;
        public Common.Resources BuildingsMining; //per building mining
        public Common.Resources MiningPerHour; //sector mining without resource boosts
        public Common.Resources RealPerHour; //sector mining with boosts
        public Common.Resources RealPerHourWithoutStorage; //sector mining with boosts but without local storages
        public Common.Resources BuildingConsumption;
        public List<LocalStorageBuilding> LocalStorageBuildings;
    }
        
	public static class Normalizer
	{
        /// <summary>
        /// Pairs a building with the LocalStorage value it had when Light mode was entered.
        /// </summary>
        private class SavedStorage
        {
            public Common.Resources Resources { get; set; }
            public SceneObject Building { get; set; }
        }

        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Captured when switching to Light and written back when switching away with
        /// restoreResources set.
        /// </summary>
        private static DateTime _fullModeNormalizationTime;
        private static Common.Resources _fullModeUserAccountResources;

        private static List<SavedStorage> _localStorages = new List<SavedStorage>();

	    public static NormalizationMode Mode { get; private set; }

	    /// <summary>
	    /// Calling with the current mode returns at once, so repeated calls never overwrite the
	    /// saved snapshot. Passing restoreResources as false keeps the light-mode results in place.
	    /// </summary>
	    public static void SetMode(UserEditContext user, NormalizationMode mode, bool restoreResources = true)
	    {
	        if (Mode == mode) 
                return;

            Mode = mode;

	        if (mode == NormalizationMode.Light)
	        {
	            _fullModeNormalizationTime = user.Normalization.Time;
	            _fullModeUserAccountResources = user.Resources.Raw;

                if (AppModel.Settings.Features.LocalStorage.Enabled)
	            {
	                // Cleared first so entries from earlier switches do not survive. Only
	                // buildings whose current level has a storage limit are saved.
	                _localStorages.Clear();
	                foreach (var building in user.Sector.GetActiveBuildings())
	                {
	                    var levelInfo = building.Type.BuildingInfo.GetLevelInfo(building.Level);
	                    if (levelInfo.LocalStorageLimit != null)
	                        _localStorages.Add(new SavedStorage{ Building = building,  Resources = building.BuildingInfo.LocalStorage });
	                }
	            }
	        }
	        else
	        {
	            if (restoreResources)
	            {
	                user.Normalization.Time = _fullModeNormalizationTime;
	                user.Resources.Set(_fullModeUserAccountResources);

	                if (AppModel.Settings.Features.LocalStorage.Enabled)
	                {
	                    foreach (var storage in _localStorages)
	                        storage.Building.BuildingInfo.LocalStorage = storage.Resources;
	                }
	            }
	        }
	    }

        public static DateTime Normalize(UserEditContext user)
	    {
			return Normalize(user, AppModel.ServerTime.UtcNow);
	    }

        public static DateTime Normalize(UserEditContext user, DateTime time)
        {
			return NormalizeImpl(user, time);
	    }

        private static DateTime NormalizeImpl(UserEditContext user, DateTime time)
        {
            time = NormalizeTime(time);
			// A target earlier than the current normalization time processes nothing and returns
			// the current time, so normalization never moves backwards.
			if (user.Normalization.Time > time)
                return user.Normalization.Time;

			var needUpdate = false;

			if (Mode == NormalizationMode.Full)
            {
            	var normalizables = user.RawGameData.GetNormalizableList();
                INEvent e;
                // Processing an event can change objects, so all of them are asked again for their
                // next event on each round.
                while ((e = GetNextEvent(user, normalizables, time)) != null)
                {
                    ProcessEvent(user, e);
                    needUpdate = true;
                }
            }

            // The final event runs only if the object events did not already land exactly on the
            // target.
            if (user.Normalization.Time != time)
                ProcessEvent(user, MakeFinalEvent(time));

            // needUpdate is true only when at least one object event was processed.
            user.Buying.Update(needUpdate, false, false);
			user.Normalization.OnNormalized.Enqueue();
	        return user.Normalization.Time;
        }

		private static INEvent MakeFinalEvent(DateTime time)
		{
			return Mode == NormalizationMode.Full ? (INEvent) new NEvent(time) : new NEventLight(time);
		}

		/// <summary>
		/// Returns the earliest due event. The limit tightens to each accepted event's time, and
		/// ties go to the later object. For example, events at 10:05, 10:02 and 10:02 with target
		/// 10:10 return the third event.
		/// </summary>
		private static INEvent GetNextEvent(UserEditContext cx, IEnumerable<INormalizable> objects, DateTime time)
	    {
	        INEvent result = null;
            foreach (var normalizable in objects)
            {
                if (normalizable == null) continue;
                var nobjectEvent = normalizable.GetNextEvent(cx, time);
                if (nobjectEvent == null) continue;
                if (nobjectEvent.Time > time) continue;
                result = nobjectEvent;
                time = result.Time;
            }
	        return result;
	    }

	    /// <summary>
	    /// Normalization time only moves forward. An event dated in the past is logged but still
	    /// processed, receiving the unchanged time as fromTime.
	    /// </summary>
	    private static void ProcessEvent(UserEditContext user, INEvent e)
	    {
	        var oldNormalizationTime = user.Normalization.Time;
	        if (oldNormalizationTime <= e.Time)
	        {
	            user.Normalization.Time = e.Time;
	        }
	        else
	        {
                Log.WarnFormat("NEvent normalization time is in past: {0} < {1}, {2}, {3}", e.Time, oldNormalizationTime, e, user.Id);
	        }

            e.Process(user, oldNormalizationTime);
		}

        /// <summary>
        /// Rounds up to a multiple of 1000 ticks. For example, ticks ending in 1234 give a
        /// remainder of 234, then 766 is added and the result ends in 2000. Exact multiples are
        /// left unchanged.
        /// </summary>
        public static DateTime NormalizeTime(DateTime time)
        {
            var ticks = time.Ticks%1000;
            if (ticks != 0) //round up to 0.0001 sec precision
                time = new DateTime(time.Ticks + 1000 - ticks);
            return time;
        }
	}
}
