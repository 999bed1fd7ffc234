/*
 * Sends the bunker and sector troop sets to be shared against a given wall message, routed to the
 * current user's segment, and expects no result data back.
 */
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Alliances.Commands
{
	public class AllianceWallShareTroopsInfoCmd : UserCmdNoResult<AllianceWallShareTroopsInfoCmd.Input>
	{
		/// <summary>
		/// The segment is read from the current user's cached note when the command is built, so
		/// that note has to be in the cache by then.
		/// </summary>
		public AllianceWallShareTroopsInfoCmd(long messageId, Troops.Troops bunker, Troops.Troops sector)
		{
			this.Init("ShareTroopsInfo", new AllianceWallShareTroopsInfoCmd.Input
			{
				MessageId = messageId,
				BunkerTroops = bunker,
				SectorTroops = sector
			}).SetSegment(AppModel.UserNotes[AppModel.UserId].SegmentId);
		}

		public class Input
		{
			[JsonAttribute("i")]
			public long MessageId;

			[JsonAttribute("b")]
			public Troops.Troops BunkerTroops;

			[JsonAttribute("s")]
			public Troops.Troops SectorTroops;
		}
	}
}
