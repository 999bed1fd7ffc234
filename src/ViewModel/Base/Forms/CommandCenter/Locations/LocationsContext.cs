/*
 * Builds the list of mine locations where the user has units, one LocationItemContext per
 * location, and rebuilds it whenever the user's location data reports a change. Occupied locations
 * missing from the user's location cache are fetched with a server command, and IsLoading tracks
 * that request. On success the command marks this context dirty. While such a fetch has just been
 * started, IsEmpty stays false, so an empty list is not reported as empty.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Locations;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Network.GameServer;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.CommandCenter.Locations
{
    public class LocationsContext : RefreshableContext
    {
        public readonly Collection<LocationItemContext> LocationsList = new Collection<LocationItemContext>();
        public readonly BoolProperty IsEmpty = new BoolProperty();
        public readonly BoolProperty IsLoading = new BoolProperty();

        #region Initialization

        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(user.Locations.LocationsChanged);
        }

        protected override void Refresh(UserReadContext user)
        {
            bool initialLoading = false;

            // Keys are location ids and values are the unit occupying each one; this map decides
            // both what gets fetched and what gets listed.
            Dictionary<long, Unit> occupiedLocations = user.Units.FindInOccupatedLocationUnits();
            List<Location> cachedLocations = user.Locations.CachedLocations;
            List<long> nonOwnedLocations = null;
            if (cachedLocations != null)
            {
                // Collects occupied ids the cache lacks. The list is created only on the first
                // miss, so it stays null when every location is cached.
                foreach (long ownedLocation in occupiedLocations.Keys)
                {
                    // check for the own locations
                    if (cachedLocations.Find(l => l.Id == ownedLocation) != null)
                    {
                        continue;
                    }
                    if (nonOwnedLocations == null)
                    {
                        nonOwnedLocations = new List<long>();
                    }
                    nonOwnedLocations.Add(ownedLocation);
                }
            }
            else
            {
                // With no cache at all, every occupied location has to be fetched.
                nonOwnedLocations = occupiedLocations.Keys.ToList();
            }
            if (nonOwnedLocations != null && nonOwnedLocations.Count > 0)
            {
                new GetOwnLocationsCmd(nonOwnedLocations)
                    .IfStarting(cmd => IsLoading.Set(true))
                    .IfOk(cmd => MarkAsDirty())
                    .IfFinished(cmd => IsLoading.Set(false))
                    .Execute();
                initialLoading = true;
            }

            LocationsList.Clear();

            // set all locations, that have mine data and units
            foreach (var location in user.Locations.CachedLocations
                .Where(l => occupiedLocations.ContainsKey(l.Id) && l.GameData.MineData != null)
                .OrderBy(location => location.Id).ToList()
                )
            {
                // Items follow ascending location id, and each one is also given the unit at that
                // location to open.
                LocationItemContext item = new LocationItemContext();
                item.Set(user, location);
                // This lookup cannot miss, because the filter above keeps only ids present in
                // occupiedLocations.
                item.SetUnitToOpen(occupiedLocations[location.Id]);
                LocationsList.Add(item);
            }
            IsEmpty.Set(LocationsList.Count == 0 && !initialLoading);
        }

        #endregion
    }
}
