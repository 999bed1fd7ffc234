/*
 * Serialized record of one play session's start time and in-game milliseconds.
 */
using System;
using Json;

namespace Assets.Model.Base.Gameplay.Users.Data
{
	public class UserSessionInfo
	{
		[JsonAttribute("s")]
		public DateTime StartTime;

		[JsonAttribute("t")]
		public long InGameTimeMs;
	}
}
