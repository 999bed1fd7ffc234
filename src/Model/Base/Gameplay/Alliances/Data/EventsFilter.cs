/*
 * Holds two query records over events. EventsFilter has nullable type, activity and last-week
 * fields, so each criterion can be left unset. EventsPosition adds a minimum and maximum score.
 */
using Json;

#pragma warning disable 414

namespace Assets.Model.Base.Gameplay.Alliances.Data
{
	public class EventsFilter 
	{
		[Json("t")]
		public KnownAllianceType? EventType;

		[Json("a")]
		public bool? Active;

		[Json("w")]
		public bool? LastWeek;
	}

	public class EventsPosition 
	{
		[Json("t")]
		public KnownAllianceType? EventType;

		[Json("a")]
		public bool? Active;

		[Json("l")]
		public long MinScores;

		[Json("h")]
		public long MaxScores;
	}
}
