/*
 * Merges server data into the cached location state kept by the read-only base class. Full
 * Location objects are matched into CachedLocations by Id. A radar result replaces the cached
 * radar level and the list of location ids. Both paths also push their data into
 * AppModel.LocationNotes, and each ends by enqueueing its own UserEvent, so listeners hear of the
 * change only after the whole batch is applied.
 */
using System.Linq;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.SectorScene;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Gameplay.Users.Data;

namespace Assets.Model.Base.Gameplay.Locations
{
    public class LocationWrapper : LocationWrapperReadOnly
    {
        public LocationWrapper(User user, SectorWrapper sector)
            : base(user, sector)
        {
        }

        public void UpdateLocations(System.Collections.Generic.List<Location> locations)
        {
            foreach (var location in locations)
            {
                AppModel.LocationNotes.Update(location);
                // Update existing or add new
                var index = CachedLocations.FindIndex(l => l.Id == location.Id);
                if (index == -1)
                {
                    CachedLocations.Add(location);
                }
                else
                {
                    // An existing entry is updated in place instead of being replaced, so
                    // references other code holds to the cached Location stay valid and the
                    // incoming object is not kept for known ids.
                    CachedLocations[index].Update(UserEditContext.Current, location);
                    // Don't use the passed object in the list!
                }
            }
            // Enqueued once after the loop rather than per location, so an empty list still raises
            // the event.
            LocationsChanged.Enqueue();
        }

        public void UpdateRadarLocations(int radarLevel, MapOutput mapOutput)
        {
            AppModel.LocationNotes.Update(mapOutput.LocationNotes);
            AppModel.UserNotes.Update(mapOutput.UserNotes);

            var locIds = mapOutput.LocationNotes.Select(l => l.Id).ToList();

            CachedRadarLevel = radarLevel;
            // The ids come from the notes just applied, so each id can be looked up in
            // AppModel.LocationNotes.
            CachedRadarLocationsIds = locIds;
            LastUpdate = AppModel.ServerTime.UtcNow;

            RadarLocationLoaded.Enqueue();
        }
    }
}
