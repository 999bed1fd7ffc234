/*
 * Event statistics for an alliance, split into an active list and a finished list. Each entry
 * names the other alliance, its relation type, start and optional end dates, and per-statistic
 * value pairs.
 */
using System.Collections.Generic;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Alliances.Data
{
	public class AllianceEventData
	{
		[JsonAttribute("w")]
		public List<AllianceEventsStatistics> ActiveEvents;
		[JsonAttribute("c")]
		public List<AllianceEventsStatistics> FinishedEvents;
	}

	/// <summary>
	/// One statistic type with the current alliance's value and the opposing alliance's value side
	/// by side.
	/// </summary>
	public class EventStatisticsValue
	{
		[JsonAttribute("t")]
		public WarStatisticsType Type;
		[JsonAttribute("c")]
		public double CurrentAllianceValue;
		[JsonAttribute("o")]
		public double OppositAllianceValue;
	}

	public class AllianceEventsStatistics
	{
		[JsonAttribute("i")]
		public long AllianceId;
		[JsonAttribute("t")]
		public KnownAllianceType RelationsType;
		[JsonAttribute("b")]
		public System.DateTime StartDate;
		/// <summary>
		/// Nullable, so an entry can have no end date.
		/// </summary>
		[JsonAttribute("e")]
		public System.DateTime? EndDate;
		[JsonAttribute("s")]
		public List<EventStatisticsValue> Values;
		/// <summary>
		/// Both total scores are nullable and can be absent independently of the per-statistic
		/// values.
		/// </summary>
		[JsonAttribute("o")]
		public double? OwnTotalScores;
		[JsonAttribute("d")]
		public double? OppositTotalScores;
	}
}
