/*
 * Builds the emitter troop rows for a location. Units with a target-sector state are taken from
 * the location's world data and split by whether the current user owns them. They are then turned
 * into TroopInSectorItemContext rows through ContextUtils.Make. The summary row carries the
 * negated location id as its target, and CheckUserSquadAmountInEmitter takes the absolute value of
 * such an id to find the tower again.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Locations;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.CommandCenter.TroopsInSector;

namespace Assets.Model.Base.Common.Misc
{
    public static class EmitterUnitsHelper
    {
        /// <summary>
        /// GetGeneralTroopsCategories makes one summary row per entry, casting the key back to
        /// TroopsFilterCategories and using the value as the row title.
        /// </summary>
        public static Dictionary<int, string> TroopsCategories = new Dictionary<int, string> { { (int)TroopsFilterCategories.AllUnitsInEmitter, "forms-EmitterForm_garrison_emitter_troops" } };

        /// <summary>
        /// Selects other players' units that have a target-sector state, sorted by UnitId so
        /// repeated calls give the same order.
        /// </summary>
        public static List<Unit> GetAllyUnits(Location location)
        {
            return location.GameData.WorldData.Units
                .Where(unit => unit.StateInTargetSector != null && unit.OwnerUserId != AppModel.UserId)
                .OrderBy(unit => unit.UnitId)
                .ToList();
        }

        public static List<Unit> GetYoursAllyUnits(Location location)
        {
            return location.GameData.WorldData.Units
                .Where(unit => unit.StateInTargetSector != null && unit.OwnerUserId == AppModel.UserId)
                .ToList();
        }

        public static List<Unit> GetAllAllyUnits(Location location)
        {
            return location.GameData.WorldData.Units
                .Where(unit => unit.StateInTargetSector != null)
                .ToList();
        }

        /// <summary>
        /// Builds a placeholder row flagged as emitter and unclickable; apart from the filter
        /// category it sets no owner, unit or amounts.
        /// </summary>
        public static TroopInSectorItemContext CreateEmptyTroopInSectorItem(UserReadContext user, bool isFirst, bool isEmpty, TroopsFilterCategories filter)
        {
            return ContextUtils.Make<TroopInSectorItemContext, TroopInSectorItemContext.Params>(user, new TroopInSectorItemContext.Params
            {
                FilterCategories = filter,
                IsEmitter = true,
                IsUnclickable = true
            });
        }

        public static IEnumerable<TroopInSectorItemContext> CreateAllyUnitsContext(UserReadContext user, IEnumerable<Unit> units, long locationId)
        {
            // The Select is deferred, so the contexts, including each troops power, are built anew
            // every time the result is enumerated.
            return units.Select((unit, i) => ContextUtils.Make<TroopInSectorItemContext, TroopInSectorItemContext.Params>(user, new TroopInSectorItemContext.Params
            {
                OwnerId = unit.OwnerUserId,
                TargetId = locationId,
                TroopsPower = user.EntityEffects.CalculateTroopsPower(unit.TroopsPayload, unit.OwnerUserId),
                GeneralTroopsAmount = unit.TroopsPayload.TotalCount,
                FilterCategories = TroopsFilterCategories.AllyUnitInEmitter,
                IsEmitter = true,
                Unit = unit
            }));
        }

        public static IEnumerable<TroopInSectorItemContext> GetGeneralTroopsCategories(UserReadContext user, Location location)
        {
            // Stays null unless the count is positive, so a location with no troops gives a row
            // without an amount rather than one showing 0.
            int? troopsAmountToSet = null;
            var troopsAmountInUserLocation = user.Units.GetAllyTroopsInEmitterAmount(location, false);

            if (troopsAmountInUserLocation > 0)
                troopsAmountToSet = troopsAmountInUserLocation;

            // Power is computed over every unit with a target-sector state, the user's and
            // others', while the amount comes from user.Units; location 42 gets target id -42.
            return TroopsCategories.Select(category => ContextUtils.Make<TroopInSectorItemContext, TroopInSectorItemContext.Params>(user, new TroopInSectorItemContext.Params
            {
                FilterCategories = (TroopsFilterCategories)category.Key,
                GeneralTroopsAmount = troopsAmountToSet,
                GeneralTitle = category.Value,
                TroopsPower = user.EntityEffects.CalculateTroopsPower(GetAllAllyUnits(location)),
                TargetId = -location.Id,
                IsEmitter = true,
                IsUnclickable = false,
                OwnerId = null
            }));
        }

        public static bool CheckUserSquadAmountInEmitter(UserReadContext user, long emitterId)
        {
            var userLocations = user.Locations.CachedLocations;
            // Only towers in the cached locations qualify, and the absolute value lets a target id
            // of -42 match location 42.
            var location = userLocations.FirstOrDefault(l => l.GameData.TowerData != null && l.Id == System.Math.Abs(emitterId));
            if (location == null)
                return false;

            var userSquads = user.Units.GetAllyTroopsInEmitterAmount(location, true);

            // Any nonzero count, including a negative one, returns true.
            return userSquads != 0;
        }
    }
}
