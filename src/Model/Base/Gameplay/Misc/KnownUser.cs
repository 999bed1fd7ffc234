/*
 * Serialized pair of a user ID and an optional edit time.
 */
using System;
using Json;

namespace Assets.Model.Base.Gameplay.Misc
{
	public class KnownUser
	{
		[JsonAttribute("u")]
		public long UserId;

		[JsonAttribute("t")]
		public DateTime? EditTime;
	}
}
