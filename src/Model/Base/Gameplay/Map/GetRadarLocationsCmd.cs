/*
 * Loads the locations visible on the radar, answering from the user's cache while the radar level
 * is unchanged and the cache is younger than UpdateTimeOut. Server results are stored in the
 * user's locations together with the level captured at start.
 */
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Map
{
	public class GetRadarLocationsCmd : UserCmd<MapOutput>
	{
		private int _radarLevel;

		public GetRadarLocationsCmd()
		{
			Init("GetRadarLocations");
		}

		/// <summary>
		/// Returning true means the response came from cache; false sends the request to the
		/// server. _radarLevel is saved here so the response is stored under the level in force
		/// when the request began.
		/// </summary>
		protected override bool OnStarting()
		{
			using (var u = AppModel.ReadUserOrUseCurrent())
			{
				_radarLevel = u.Sector.GetRadarLevel();
				if (_radarLevel != u.Locations.CachedRadarLevel || (AppModel.ServerTime.UtcNow - u.Locations.LastUpdate) > Locations.LocationWrapperReadOnly.UpdateTimeOut)
				{
					return false;
				}

				Response.InitFromCache(new MapOutput
				{
					LocationNotes = AppModel.LocationNotes.GetByIds(u.Locations.CachedRadarLocationsIds),
				});
				return true;
			}
		}

		/// <summary>
		/// Full and partial responses are stored the same way.
		/// </summary>
		protected override void OnOkFull(MapOutput output)
		{
			OnOkPartial(output);
		}

		protected override void OnOkPartial(MapOutput output)
		{
			using (var u = AppModel.EditUser())
			{
				u.Locations.UpdateRadarLocations(_radarLevel, output);
			}
		}
	}
}
