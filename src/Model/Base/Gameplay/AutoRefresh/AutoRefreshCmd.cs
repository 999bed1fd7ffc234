using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Gameplay.Chat;
using Assets.Model.Base.Gameplay.Chat.Data;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Network.GameServer;
using Assets.Model.Base.Network.GameServer.Dto;

namespace Assets.Model.Base.Gameplay.AutoRefresh {
	public sealed class AutoRefreshCmd : GameCmd<AutoRefreshRequestDto, AutoRefreshResponseDto> {
		private static readonly ILog Log = LogManager.GetLogger (MethodBase.GetCurrentMethod ().DeclaringType);

	    public AutoRefreshRequestDto RequestDto { get; private set; }

		#region Constructor
		/// <summary>
		/// Abort timeout.
		/// Should match with ServerHandlingTimeout set in web.config
		/// </summary>
		public const int AbortTimeoutMs = 45000;

		public AutoRefreshCmd() {
			Timeout = AbortTimeoutMs;
			// No HTTP retry, so a failed refresh ends in OnError rather than being sent again.
			AllowHttpRetry = false;
			//masquerade as long poll command
			//don't use batching cheat, because this thing is quite viable
			RequestDto = new AutoRefreshRequestDto();
			// Chat, map and notes each add their part to the request before Init serializes it, so
			// these calls must come before Init.
			AppModel.ServerRequestResponse.InitRequestDto(RequestDto);
			AppModel.Chat.OnAutorefreshStarting(RequestDto);
			AppModel.Map.OnAutorefreshStarting(RequestDto);
			AppModel.LocationNotes.OnAutorefreshStarting(RequestDto);

			Init("AutoRefresh", RequestDto);
		}
		#endregion 

		protected override bool OnStarting() {
			Log.DebugFormat("sent {0}", Request.Json);
			// Returns false after logging the request.
			return false;
		}

		protected override void OnOk(AutoRefreshResponseDto result) {
			// The logged response is cut at 192 characters.
			Log.DebugFormat("ok {0}", Response.Json.Length < 192 ? Response.Json : Response.Json.Substring(0, 192) + "...");
			// Server state from the response is applied only while background commands are
			// allowed; chat, map and notes below are updated either way.
			if (AppModel.BackgroundGameCmdAllowed)
				AppModel.ServerRequestResponse.ProcessResponseDto(result);

			AppModel.Chat.AutorefreshSucceed(result);
			AppModel.Map.ProcessMapUpdate(result, Request.Dto.WatchedMapBlocks);
			if (result.UdpatedNotes != null)
				AppModel.LocationNotes.UpdateRadarMonsters(result.UdpatedNotes.Where(un => un.LocationNote != null).Select(un => un.LocationNote).ToList(), null);
		}

		protected override void OnError(FaultDto faultDto) {
			// Undoes what InitRequestDto set up for this request, and does so even when the
			// command was aborted.
			AppModel.ServerRequestResponse.UndoRequestDto(RequestDto);
			// An explicit abort is expected when polling stops, so it is neither logged nor
			// treated as an error.
			if (!ExplicitlyAborted) {
				Log.WarnFormat("{0}: ERROR, FaultDto - {1}\n{2}/{3}",
					Request.Tag,
					Response.FaultDto.ToString(),
					GameConnectionStatus.ErrorsInRaw, 3);
				HandleError(faultDto, ErrorSource.AutoRefresh, true);
			}
		}
	}

	public class AutoRefreshRequestDto : RequestDto {
		[Json.Json("chat")]
		public ChatRefreshRequest ChatRefresh;

		[Json.Json(".m")]     public MapTypeId? WatchedMapType;

		/// <summary>
		/// List of blocks user is watching.
		/// </summary>
		[Json.Json(".b")]   public List<MapBlock> WatchedMapBlocks;

		/// <summary>
		/// Server could return scene object movement offsets if client supports it.
		/// </summary>
		[Json.Json(".u")]   public bool SupportUnitRefres;

		/// <summary>
		/// client have cache with monsters
		/// </summary>
		[Json.Json(".km")]
		public MonsterAutoRefreshData KnownMonstersData;

		/// <summary>
		/// ChatRefresh is never null, so chat can fill it in OnAutorefreshStarting.
		/// </summary>
		public AutoRefreshRequestDto() {
			ChatRefresh = new ChatRefreshRequest();
		}
	}

	public class AutoRefreshResponseDto : ResponseDto {
		[Json.Json("chat")]   public ChatRefreshResponse ChatRefresh;
		
		[Json.Json(".m")]   public MapOutput MapData;

		[Json.Json(".n")]   public List<UpdatedNote> UdpatedNotes;
	}

	public class MonsterAutoRefreshData {

		/// <summary>
		/// monster id =>  scene object revision, also used to detect deleted notes
		/// </summary>
		[Json.Json("r")]   public Dictionary<long, long> KnownMonsterRevisionById;

		/// <summary>
		/// same as 'MonstersRadarSelectedLevels'
		/// </summary>
		[Json.Json("l")]     public int[] MonstersRadarSelectedLevels;

		/// <summary>
		/// Monsters to remove from radar.
		/// Used for removing specific monsters for 'edit' actions , when we have wait whole autorefresh response.
		/// </summary>
		[Json.Json("c")]   public List<long> ClearedMonsterIds;

	}
}
