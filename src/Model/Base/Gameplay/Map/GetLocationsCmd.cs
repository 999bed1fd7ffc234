/*
 * Loads radar locations, then notes for alliances not yet cached, then full data for the current
 * user's own live locations, and completes with a single OnOk or OnError. The Dto is created in
 * the first callback, and OwnLocations is filled in later only when an own-location request runs.
 * Every request is switched to sync notifier mode and chained so that each step starts from the
 * previous step's success.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Gameplay.Alliances.Notes;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Locations;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.Model.Base.Network;
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Map
{
	public class GetLocationsCmd : WrapperCmd<GetLocationsCmd.Output>
	{
		public class Output
		{
			public IEnumerable<LocationNote> Locations { get; set; }
			public IEnumerable<Location> OwnLocations { get; set; }
		}

		public GetLocationsCmd() : base("GetLocationsCmd")
		{
		}

		public override void Execute()
		{
			Notifier.OnStarting();
			new GetRadarLocationsCmd().SwitchNotifierToSyncMode().IfOk(allCmd =>
			{
				Dto = new Output
				{
					Locations = ((GetRadarLocationsCmd)allCmd).Response.Value.LocationNotes,
				};
				var userNotes = ((GetRadarLocationsCmd)allCmd).Response.Value.UserNotes;
				// Collects the alliance ids of user notes whose alliance is missing from
				// AllianceNotes; duplicates are not removed.
				var allianceIds = userNotes == null ? new List<long>() :
					userNotes
					.Where(u => u.AllianceId != null && !AppModel.AllianceNotes.Contains(u.AllianceId.Value))
					.Select(u => u.AllianceId.Value)
					.ToList();

				if (allianceIds.Count > 0)
				{
					new AllianceGetNotesCmd(allianceIds)
					.SwitchNotifierToSyncMode()
					.IfOk(allianceNotesCmd =>
					{
						// When GetOwnLoactions has started a request, that request finishes the
						// command, so returning here avoids a second OnOk.
						if (GetOwnLoactions(Dto.Locations))
						{
							return;
						}
						OnOk();
					})
					.IfError(allianceNotesCmd =>
					{
						OnError(allianceNotesCmd.Response.FaultDto);
					})
					.Execute();
				}
				else
				{
					if (GetOwnLoactions(Dto.Locations))
					{
						return;
					}
					OnOk();
				}
			})
			.IfError(allCmd =>
			{
				OnError(allCmd.Response.FaultDto);
			})
			.Execute();
		}

		/// <summary>
		/// Returns true when it started a follow-up request that will end the command, and false
		/// when the user occupies no live location, leaving completion to the caller.
		/// </summary>
		bool GetOwnLoactions(IEnumerable<LocationNote> locationNotes)
		{
			List<long> ownLocationIds = null;
			foreach (var note in locationNotes)
			{
				if (note.OccupantUserId == AppModel.UserId)
				{
					if (note.IsMine)
					{
						// A mine expires TimeToLiveDays after TimeFound, e.g. found with 3 days to
						// live, it is skipped from the fourth day on.
						var timeEnds = note.MineInfo.TimeFound.AddDays(note.MineInfo.TimeToLiveDays);
						if (AppModel.ServerTime.UtcNow > timeEnds) // Mine is gone
						{
							continue;
						}
					}
					if (ownLocationIds == null)
					{
						ownLocationIds = new List<long>();
					}
					ownLocationIds.Add(note.Id);
				}
			}

			if (ownLocationIds == null)
				return false;

			new GetOwnLocationsCmd(ownLocationIds)
			.SwitchNotifierToSyncMode()
			.IfOk(ownCmd =>
			{
				using (var u = AppModel.ReadUser())
				{
					// OwnLocations is read from the user's cached locations once the request has
					// succeeded.
					Dto.OwnLocations = u.Locations.CachedLocations;
				}
				OnOk();
			})
			.IfError(ownCmd =>
			{
				OnError(ownCmd.FaultDto);
			})
			.Execute();
			return true;
		}
	}
}
