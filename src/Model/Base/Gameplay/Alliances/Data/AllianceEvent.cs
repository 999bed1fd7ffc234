/*
 * Links two alliance IDs to public event information, as a plain serialized record.
 */
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Alliances.Data
{
	public class AllianceEvent
	{
		[JsonAttribute("f")]
		public long FirstAllianceId;
		[JsonAttribute("s")]
		public long SecondAllianceId;
		[JsonAttribute("e")]
		public AlliancesPublicEventInfo PublicEventInfo;
	}
}
