/*
 * Two map commands that pick the server command name from the UseRefreshableMap flag and build
 * their result from the cached note stores, filtered by Rect. The tower variant returns only tower
 * locations and no user notes.
 */
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Map
{
	public class GetMapCmd : MapCmd
	{
		public GetMapCmd(MapRect rect) : base(rect, MapTypeId.Map) 
		{
			CommandName = AppModel.Settings.Features.UseRefreshableMap ? "GetMapByBlocks" : "GetMap";
		}

		/// <summary>
		/// Reads only from the caches, so it relies on MapCmd calling it after the cache has been
		/// updated.
		/// </summary>
		protected override void SetResult()
		{
			var users = AppModel.UserNotes.GetByMapRect(Rect);
			var locations = AppModel.LocationNotes.GetByMapRect(Rect);
			Dto = new MapOutput
			{
				UserNotes = users,
				LocationNotes = locations,
			};
		}
	}

	public class GetTowersMapCmd : MapCmd
	{
		public GetTowersMapCmd(MapRect rect) : base(rect, MapTypeId.TowersMap)
		{
			CommandName = AppModel.Settings.Features.UseRefreshableMap ? "GetMapByBlocks" : "GetTowersMap";
		}

		protected override void SetResult()
		{
			var locations = AppModel.LocationNotes.GetTowersByMapRect(Rect);
			Dto = new MapOutput
			{
				LocationNotes = locations,
			};
		}
	}
}
