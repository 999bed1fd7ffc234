/*
 * Loads another alliance's visit data in two stages behind one wrapper command. It reads the
 * alliance's cached note for its segment, runs the inner server command and merges the returned
 * game data into the alliance notes. It then fetches notes for users, alliances and locations that
 * data mentions but the cache lacks. Success is reported only after every needed stage has
 * finished, and a failure in either stage ends in OnError with that stage's fault data. Both inner
 * commands run with their notifiers switched to sync mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Alliances.Notes;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Alliances.Commands
{
	public class AllianceVisitCmd : WrapperCmd<AllianceVisitCmd.Output>
	{
		private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private readonly long _allianceId;

		public AllianceVisitCmd(long allianceId) : base("VisitAlliance")
		{
			this._allianceId = allianceId;
		}

		public override void Execute()
		{
			base.Notifier.OnStarting();
			AllianceNote allianceNote = AppModel.AllianceNotes[this._allianceId];
			// Without a cached note there is no segment to route the request to, so the command
			// fails with no fault data and no request is sent.
			if (allianceNote == null)
			{
				AllianceVisitCmd.Log.Error("AllianceVisitCmd: AllianceNote not finded command canceled;");
				this.OnError(null);
				return;
			}
			new AllianceVisitCmd.RealAllianceVisitCmd(this._allianceId, allianceNote.SegmentId).SwitchNotifierToSyncMode().IfOk(delegate(IGameCmd cmd)
			{
				AllianceVisitCmd.RealAllianceVisitCmd realAllianceVisitCmd = (AllianceVisitCmd.RealAllianceVisitCmd)cmd;
				this.Dto = realAllianceVisitCmd.Response.Dto;
				AppModel.AllianceNotes.UpdateFromVisitData(this.Dto.AllianceId, this.Dto.GameData);
				// TryGetNotes returns true when it has started a follow-up request that raises
				// OnOk itself; success is reported here only when nothing was missing, so OnOk
				// fires once either way.
				if (!this.TryGetNotes(realAllianceVisitCmd))
				{
					this.OnOk();
				}
			}).IfError(delegate(IGameCmd cmd)
			{
				this.OnError(cmd.Response.FaultDto);
			}).Execute();
		}

		/// <summary>
		/// Builds three id lists from the visit data, keeping only ids with no cached note. It
		/// starts a GetNotesCmd for them and returns true, or returns false without sending
		/// anything when all three lists are empty.
		/// </summary>
		private bool TryGetNotes(AllianceVisitCmd.RealAllianceVisitCmd allianceCmd)
		{
			AllianceVisitCmd.Output dto = allianceCmd.Response.Dto;
			List<long> userIds = (from userId in AllianceWrapperReadOnly.GetKnownUserIds(dto.GameData)
			where !AppModel.UserNotes.Contains(userId)
			select userId).ToList<long>();
			List<long> allianceIds = (from allianceId in AllianceWrapperReadOnly.GetKnownAllianceIds(dto.GameData.KnownAllianceData)
			where !AppModel.AllianceNotes.Contains(allianceId)
			select allianceId).ToList<long>();
			List<long> locationIds = (from towerId in AllianceWrapperReadOnly.GetKnownTowerIds(dto.GameData.TowerData)
			where !AppModel.LocationNotes.Contains(towerId)
			select towerId).ToList<long>();
			// The occupied wonder id is added without checking whether its location is already
			// cached, so a visit to an alliance holding a wonder always triggers a notes request.
			if (dto.GameData.OccupiedWonderId != null)
			{
				locationIds.Add(dto.GameData.OccupiedWonderId.Value);
			}
			// Any single non-empty list is enough to start the fetch. For example, 0 unknown
			// users, 2 unknown alliances and 0 unknown locations still sends a request.
			if (userIds.Count <= 0 && allianceIds.Count <= 0 && locationIds.Count <= 0)
			{
				return false;
			}
			new GetNotesCmd(userIds, allianceIds, locationIds, true, true, true).SwitchNotifierToSyncMode().IfOk(delegate(IGameCmd cmd)
			{
				this.OnOk();
			}).IfError(delegate(IGameCmd cmd)
			{
				this.OnError(cmd.Response.FaultDto);
			}).Execute();
			return true;
		}

		public class Output
		{
			[JsonAttribute("i")]
			public long AllianceId;

			[JsonAttribute("n")]
			public string Name;

			[JsonAttribute("p")]
			public int RatingLevelPos;

			[JsonAttribute("v")]
			public double RatingValue;

			[JsonAttribute("d")]
			public AllianceGameData GameData;

			[JsonAttribute("w")]
			public List<KnownAlliance> KnownAlliances;

			[JsonAttribute(".d")]
			public bool Deleted;
		}

		/// <summary>
		/// Inner server call keyed by the alliance id alone. Its OnOk is empty because the wrapper
		/// reads the response in its IfOk callback.
		/// </summary>
		public class RealAllianceVisitCmd : GameCmd<long, AllianceVisitCmd.Output>
		{
			public RealAllianceVisitCmd(long allianceId, int segmentId)
			{
				this.Init("VisitAlliance", allianceId).SetSegment(segmentId);
			}

			protected override void OnOk(AllianceVisitCmd.Output result)
			{
			}
		}
	}
}
