/*
 * Base for map loading commands. Execute moves the work to a thread-pool thread. In
 * non-refreshable mode, when every block in Rect is already known, the result comes from the
 * cache. Otherwise it sends a RealMapCmd carrying either the unknown blocks or the full block
 * data, updates the cache, and lets the subclass's SetResult build the Dto. Before reporting, it
 * may fetch notes for alliances it does not yet know. Each path ends with the notifier's OK or
 * error call, followed by its finished call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Gameplay.Alliances.Notes;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.Model.Base.Gameplay.Misc;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Map
{
	public abstract class MapCmd : WrapperCmd<MapOutput>
	{
		private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public class Input
		{
			[JsonAttribute("b")]
			public List<MapPos> Blocks;
			[JsonAttribute("k")]
			public MapTypeId MapType;
			[JsonAttribute("d")]
			public List<MapBlock> BlocksData;
			[JsonAttribute("u")]
			public bool SupportUnitRefres;
		}

		/// <summary>
		/// Its own OnOk is empty; the response is handled in the IfOk callback in Start.
		/// </summary>
		public class RealMapCmd : GameCmd<Input, MapOutput>
		{
			public RealMapCmd(string commandName, List<MapPos> unknownBlocks, List<MapBlock> allBlocks, MapTypeId mapType)
			{
				Init(commandName, new Input { MapType = mapType, Blocks = unknownBlocks, BlocksData = allBlocks, SupportUnitRefres = AppModel.Settings.Features.UseRefreshableUnitsMap});
			}

			protected override void OnOk(MapOutput result)
			{
			}
		}

		public readonly MapRect Rect;
		private readonly MapTypeId _mapTypeId;
		protected string CommandName;

		/// <summary>
		/// Only one list is filled: _allBlocks in refreshable mode and _unknownBlocks otherwise;
		/// the other stays null.
		/// </summary>
		private List<MapPos> _unknownBlocks;
		private List<MapBlock> _allBlocks;
		private Action<MapCmd> _onRequestStart;

		protected abstract void SetResult();

		protected MapCmd(MapRect rect, MapTypeId mapTypeId): base("MapCmd")
		{
			Rect = rect;
			_mapTypeId = mapTypeId;
		}

		public override void Execute()
		{
			Notifier.OnStarting();
			// Start and all later callbacks run on a pool thread; only the request-start callback
			// is handed to the main thread.
			ThreadPool.QueueUserWorkItem(Start);
		}

		private void Start(object o)
		{
			if (TryLoadFromCache())
				return;

			// Fires only when a server request is about to be made, never on a cache hit.
			OnRequestStart();
			Log.InfoFormat("[{0}] start loading from server with Rect : {1}, blocks {2}", Tag, Rect, _allBlocks != null ? _allBlocks.Count : 0);

			var cmd = new RealMapCmd(CommandName, _unknownBlocks, _allBlocks, _mapTypeId);
			cmd.SwitchNotifierToSyncMode();

			cmd.IfOk(serverCmd =>
			{
				var c = (RealMapCmd)serverCmd;

				// A null Dto is logged as meaning the cached map is still valid.
				if (c.Response.Dto == null)
				{
					Log.Info("Map cache is valid");
				}
				UpdateCache(c.Response.Dto);
				// Runs after UpdateCache so that SetResult reads the freshly merged notes.
				SetResult();
				// A started alliance request finishes the notifier itself, so this path returns
				// early.
				if (c.Response.Dto != null && TryGetUnknownAlliances(c.Response.Dto))
				{
					return;
				}
				Notifier.OnOk();
				Notifier.OnFinished();
			}).IfError(serverCmd =>
			{
				var c = (RealMapCmd)serverCmd;
				FaultDto = c.Response.FaultDto;
				Notifier.OnError();
				Notifier.OnFinished();
			});

			cmd.Execute();
		}

		private bool TryLoadFromCache()
		{
			if (AppModel.Settings.Features.UseRefreshableMap)
			{
				// Refreshable mode always goes to the server, sending the current block data for
				// Rect.
				_allBlocks = AppModel.Map.GetMapRequestData(_mapTypeId, Rect);
				return false;
			}
			
			_unknownBlocks = AppModel.Map.GetUnknownBlocks(Rect, _mapTypeId);
			// Every block is already known, so the command completes here without a request.
			if (_unknownBlocks.Count == 0)
			{
				SetResult();
				if (TryGetUnknownAlliances(Dto))
				{
					return true;
				}
				Notifier.OnOk();
				Notifier.OnFinished();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Gathers distinct alliance ids from user notes and location occupants that are missing
		/// from AllianceNotes; it returns true only when it has started a request that will finish
		/// the notifier.
		/// </summary>
		private bool TryGetUnknownAlliances(MapOutput dto)
		{
			var allianceIds = new HashSet<long>();
			foreach (var n in dto.UserNotes ?? Enumerable.Empty<UserNote>())
			{
				if (n.AllianceId.HasValue && !AppModel.AllianceNotes.Contains(n.AllianceId.Value))
				{
					allianceIds.Add(n.AllianceId.Value);
				}
			}
			foreach (var n in dto.LocationNotes ?? Enumerable.Empty<LocationNote>())
			{
				if (n.OccupantAllianceId.HasValue && !AppModel.AllianceNotes.Contains(n.OccupantAllianceId.Value))
				{
					allianceIds.Add(n.OccupantAllianceId.Value);
				}
			}
			if (allianceIds.Count > 0)
			{
				new AllianceGetNotesCmd(allianceIds.ToList()).SwitchNotifierToSyncMode().IfOk(cmd =>
				{
					Notifier.OnOk();
					Notifier.OnFinished();
				}).IfError(cmd =>
				{
					FaultDto = cmd.Response.FaultDto;
					Notifier.OnError();
					Notifier.OnFinished();
				}).Execute();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Refreshable mode delegates the merge to the map; otherwise it marks the requested blocks
		/// as known and merges the user, location and alliance notes.
		/// </summary>
		private void UpdateCache(MapOutput dto)
		{
			if (AppModel.Settings.Features.UseRefreshableMap)
			{
				AppModel.Map.ProcessMapUpdate(dto, _allBlocks);
			}
			else if (_unknownBlocks != null)
			{
				AppModel.Map.AddKnownBlocks(_unknownBlocks, _mapTypeId);
				AppModel.UserNotes.Update(dto.UserNotes);
				AppModel.LocationNotes.Update(dto.LocationNotes);
				AppModel.AllianceNotes.Update(dto.AllianceNotes);
			}
		}

		/// <summary>
		/// Accepts a single non-null callback and returns this for chaining; it should be set
		/// before Execute so that Start sees it.
		/// </summary>
		public MapCmd IfRequestStart(Action<MapCmd> action)
		{
			if (action == null)
				throw new ArgumentNullException("action");
			if (_onRequestStart != null)
				throw new InvalidOperationException("OnRequestStart action is already set");
			_onRequestStart = action;
			return this;
		}

		private void OnRequestStart()
		{
			if (_onRequestStart == null)
				return;

			try
			{
				// The callback is queued to the main-thread event queue and skipped when there is
				// no queue; exceptions are logged so the request still proceeds.
				var eventQueue = AppModel.MainThread.EventQueue;
				if (eventQueue == null)
					return;

				eventQueue.Enqueue(Tag, _onRequestStart, this);
			}
			catch (Exception e)
			{
				Log.Error(Tag + ": notification error - " + e.Message, e);
			}
		}
	}
}
