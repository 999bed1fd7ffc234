/*
 * JSON shapes for daily events: DailyEventData carries a hash, which DailyEventManager compares to
 * skip unchanged updates. It also holds a map from event kind to content, giving each event's
 * prototype id, percentage coefficient, expiry time and affected ids.
 */
using System;
using System.Collections.Generic;
using Json;

namespace Assets.Model.Base.Gameplay.Quests.DailyEvents.Data
{
	public class DailyEventContentData
	{
		[Json("p")]
		public int PrototypeId;

		[Json("v")]
		public int Coef;

		[Json("u")]
		public DateTime Until;

		[Json("i")]
		public List<int> AffectedIds;
	}

	public class DailyEventData
	{
		[Json("h")]
		public int Hash;

		[Json("t")]
		public int TestVersion;

		[Json("c")]
		public Dictionary<DailyEventContentId, DailyEventContentData> Content = new Dictionary<DailyEventContentId, DailyEventContentData>();
	}
}
