/*
 * Pairs a user id and a date with a mobilizer count.
 */
using System;
using Json;

#pragma warning disable 414

namespace Assets.Model.Base.Gameplay.Alliances.Data
{
	public class MobilizerHistory
	{
		[Json("u")]
		public long UserId;

		[Json("d")]
		public DateTime Date;

		[Json("c")]
		public int MobilizersCount;
	}
}
