/*
 * Sends a request to rename an alliance, carrying its id, new full name and new short name, routed
 * to the segment in the current user's cached note.
 */
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Alliances.Commands
{
	public class AllianceRenameCmd : UserCmdNoResult<AllianceRenameCmd.Input>
	{
		public AllianceRenameCmd(long allianceId, string name, string shortName)
		{
			base.EventCategory = EventCategory.Alliance;
			this.Init("Alliance.Rename", new AllianceRenameCmd.Input
			{
				AllianceId = allianceId,
				NewName = name,
				NewShortName = shortName
			}).SetSegment(AppModel.UserNotes[AppModel.UserId].SegmentId);
		}

		/// <summary>
		/// Left empty, so this command changes no local alliance data when the server accepts the
		/// rename.
		/// </summary>
		protected override void OnOkPartial()
		{
		}

		public class Input
		{
			[JsonAttribute("i")]
			public long AllianceId;

			[JsonAttribute("n")]
			public string NewName;

			[JsonAttribute("s")]
			public string NewShortName;
		}
	}
}
