/*
 * Counters of the messages sent by the leader and by deputies, together with a message sent date.
 */
using Assets.Model.Base.Network.GameServer;
using Json;
using System;

namespace Assets.Model.Base.Gameplay.Alliances.Data
{
	public class AllianceMessageData
	{
		[JsonAttribute("t")]
		public DateTime MessageSentDate;
		[JsonAttribute("l")]
		public int LeaderDailyMessagesSent;
		[JsonAttribute("d")]
		public int DeputiesDailyMessagesSent;
	}
}
