/*
 * Summarizes one event between two alliances: relation type, start date, optional finish date,
 * statistic values, a score for each alliance and a search score. A null FinishDate leaves the
 * finish unset.
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base.Common;
using Json;

#pragma warning disable 414

namespace Assets.Model.Base.Gameplay.Alliances.Data
{
	public class AlliancesPublicEventInfo
	{
		[Json("t")]
		public KnownAllianceType RelationsType;

		[Json("s")]
		public DateTime StartDate;

		[Json("f")]
		public DateTime? FinishDate;

		[Json("v")]
		public List<EventStatisticsValue> Values;

		[Json("o")]
		public double FirstAllianceScores;

		[Json("d")]
		public double SecondAllianceScores;

		[Json("r")]
		public long SearchScores;
	}
}
