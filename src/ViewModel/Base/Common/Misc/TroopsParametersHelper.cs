/*
 * Computes travel time and resource capacity figures for troops. GetTroopsTime resolves the
 * target's map position through GetTargetMapPos. It then asks the user's unit logic for the trip
 * time of a temporary Unit built from the payload. The capacity methods add up troop capacities
 * from the user's entity effects.
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Raids.Data;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay.Units.Payloads;
using Assets.Model.Base.Gameplay.Users.Notes;

namespace Assets.ViewModel.Base.Common.Misc
{
    public static class TroopsParametersHelper
    {
        public static string GetTroopsTime(UserReadContext user, TroopsPayload troopsPayload, bool isOwn, MapObjectTypeId mapObjectType, long targetId, bool includingBunkerTroops)
        {
            // No location loader is passed here, so a target whose position is not known yields
            // "??".
            MapPos targetMapPos = GetTargetMapPos(user, mapObjectType, targetId, null);
            if (targetMapPos == null)
            {
                return "??";
            }

            if (user.MapPos == null)
            {
                // Throws, instead of returning a placeholder, when the current user has no map
                // position.
                throw new Exception("Current user has not been put on map");
            }

            // A null or empty payload gives a zero duration without building a Unit. The Unit only
            // carries the target and payload into GetTimeSpan.
            TimeSpan timeSpan = troopsPayload != null && !troopsPayload.TroopsAndHeroSquadIsEmpty
                ? user.Units.GetTimeSpan(new Unit
                {
                    TargetTypeId = mapObjectType,
                    TargetUserId = targetId,
                    TroopsPayload = troopsPayload
                },
                    user.MapPos,
                    targetMapPos,
                    includingBunkerTroops,
                    isOwn)
                : TimeSpan.Zero;
            return DateFormatHelper.GetDateTimeString(timeSpan, DateFormatModes.Full);
        }

        public static MapPos GetTargetMapPos(UserReadContext user, MapObjectTypeId mapObjectType, long targetId, Action loadLocations)
        {
            switch (mapObjectType)
            {
                // A non-negative id names a user, and a negative id names a location by its
                // absolute value; for example, -42 reads LocationNotes[42]. An unknown location
                // invokes loadLocations when it is given and returns null, so a caller can ask
                // again later.
                case MapObjectTypeId.UserOrLocation:
                    {
                        if (targetId >= 0)
                        {
                            UserNote targetWhy = AppModel.UserNotes[targetId];
                            return targetWhy == null ? null : targetWhy.MapPos;
                        }

                        var targetLoc = AppModel.LocationNotes[Math.Abs(targetId)];
                        if (targetLoc == null)
                        {
                            if(loadLocations != null)
                            {
                                loadLocations();
                            }
                            return null;
                        }
                        return targetLoc.MapPos;
                    }
                case MapObjectTypeId.RaidLocation:
                    {
                        // The id is cast to int before taking the absolute value, so -7 and 7 read
                        // the same raid.
                        RaidLocation targetWhy = user.Raids[Math.Abs((int)targetId)];
                        return targetWhy == null ? null : targetWhy.MapPos;
                    }
                default:
                    {
                        return null;
                    }
            }
        }

        /// <summary>
        /// troopsPayload must not be null. The regular troops and the hero squad's troops are
        /// summed, and the last argument tells the effect lookup whether the troops belong to the
        /// hero.
        /// </summary>
        public static double GetTotalResCapacity(UserReadContext user, TroopsPayload troopsPayload, bool isOwn)
        {
            double capacity = 0;
            if (troopsPayload.Troops != null)
            {
                capacity += user.EntityEffects.GetResourceCapacity(troopsPayload.Troops, isOwn, false);
            }
            if (troopsPayload.HeroSquad != null)
            {
                capacity += user.EntityEffects.GetResourceCapacity(troopsPayload.HeroSquad.Troops, isOwn, true);
            }

            return capacity;
        }

        public static double GetTotalHeroResBonusCapacity(UserReadContext user, Troops troops)
        {
            var capacity = troops != null ? user.EntityEffects.GetHeroBonusResourceCapacity(troops) : 0;
            return capacity;
        }

        public static double GetTotalResCapacityByUnitsList(UserReadContext user, List<Unit> units)
        {
            double capacity = 0;
            foreach (var unit in units)
            {
                // A unit counts as own only when its owner is the reading user.
                capacity += GetTotalResCapacity(user, unit.TroopsPayload, unit.OwnerUserId == user.Id);
            }

            return capacity;
        }

        public static int GetTotalTroopsAmount(UserReadContext user, Troops troops)
        {
            // The capacity is truncated to int, and null troops give 0.
            return troops != null ? (int)troops.Capacity() : 0;
        }
    }
}
