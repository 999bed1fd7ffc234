/*
 * Pairs a user id with a date, read from the short JSON keys "i" and "d".
 */
using System;
using Assets.Model.Base.Common;
using Json;

#pragma warning disable 414

namespace Assets.Model.Base.Gameplay.Alliances.Data
{
	public class AllianceRequest
	{
		[Json("i")]
		public long UserId;

		[Json("d")]
		public DateTime Date;

		public AllianceRequest()
		{
		}
	}
}
