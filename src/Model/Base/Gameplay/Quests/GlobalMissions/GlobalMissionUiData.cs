/*
 * Display strings for a global mission object, loaded on demand. Execute first reads the AppModel
 * cache. On a miss it sends a request that loads the data for all prototypes at once into that
 * cache, then reads the cache again and reports success.
 */
using System.Collections.Generic;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Quests.GlobalMissions
{
	public class GlobalMissionUiData
	{
		[Json("n")]
		public string ObjectName;

		[Json("d")]
		public string ObjectDescription;

		[Json("u")]
		public string ObjectPictureUrl;

		[Json("l")]
		public string LabelsColor;
	}

	public class GetGlobalMissionUiDataCmd : WrapperCmd<GlobalMissionUiData>
	{
		private readonly int _prototypeId;

		public GetGlobalMissionUiDataCmd(int prototypeId)
			: base("GetGlobalMissionUiDataCmd")
		{
			_prototypeId = prototypeId;
		}

		public override void Execute()
		{
			Notifier.OnStarting();
			// A cache hit finishes at once without a server round trip.
			Dto = AppModel.GlobalMissions.GetUiData(_prototypeId);
			if (Dto != null)
			{
				OnOk();
			}
			else
			{
				new RequestGlobalMissionUiData()
					.IfOk(cmd =>
					{
						// Runs after the response has been stored. No null check follows, so OnOk
						// is called even if the response held no entry for this prototype.
						Dto = AppModel.GlobalMissions.GetUiData(_prototypeId);
						OnOk();
					})
					.IfError(cmd => OnError(cmd.Response.FaultDto))
					.Execute();
			}
		}


		class RequestGlobalMissionUiData : GameCmd<RequestGlobalMissionUiData.Output>
		{
			public class Output
			{
				[Json("gmd")]
				public Dictionary<int, GlobalMissionUiData> Data;
			}

			public RequestGlobalMissionUiData()
			{
				Init("GetGlobalMissionClientDataRequest");
			}

			protected override void OnOk(Output result)
			{
				AppModel.GlobalMissions.UpdateUiDataCache(result.Data);
			}
		}
	}
}
