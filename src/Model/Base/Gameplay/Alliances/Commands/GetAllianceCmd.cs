/*
 * Fetches full data for one alliance, including rating and troop statistics, and on success caches
 * the user notes that come with it.
 */
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Alliances.Notes;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Alliances.Commands
{
	public class GetAllianceCmd : GameCmd<long, GetAllianceCmd.Output>
	{
		public GetAllianceCmd(long allianceId)
		{
			AllianceNote allianceNote = AppModel.AllianceNotes[allianceId];
			// When the alliance has no cached note, segment 0 is used instead of failing, so this
			// command can load an alliance the client has not seen yet.
			this.Init("GetAlliance", allianceId).SetSegment(allianceNote == null ? 0 : allianceNote.SegmentId);
		}

		protected override void OnOk(GetAllianceCmd.Output result)
		{
			// Only user notes are cached here. The alliance data, rating, known alliances and
			// troop statistics stay in the response for whoever reads it.
			AppModel.UserNotes.Update(result.UserNotes);
		}

		public class Output
		{
			[JsonAttribute("i")]
			public long AllianceId;

			[JsonAttribute("n")]
			public string Name;

			[JsonAttribute("d")]
			public AllianceGameData AllianceData;

			[JsonAttribute("u")]
			public List<UserNote> UserNotes;

			[JsonAttribute("p")]
			public int RatingLevelPos;

			[JsonAttribute("v")]
			public double RatingValue;

			[JsonAttribute("w")]
			public KnownAllianceData KnownAllianceData;

			/// <summary>
			/// Two levels of long-keyed maps, unlike the single-level per-user statistics maps
			/// below.
			/// </summary>
			[JsonAttribute("z")]
			public Dictionary<long, Dictionary<long, AllianceUserTroopsStats>> TowerUnitsStats;

			[JsonAttribute("m")]
			public Dictionary<long, AllianceUserTroopsStats> UserTroopsStats;

			[JsonAttribute("b")]
			public Dictionary<long, AllianceUserTroopsStats> UserTroopsStatsLastWeek;
		}
	}
}
