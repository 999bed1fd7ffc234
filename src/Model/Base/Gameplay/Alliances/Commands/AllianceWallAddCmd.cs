/*
 * Posts a message to the alliance wall. Once the server returns the stored message, the returned
 * copy, not the one sent, is added to the local wall and marked read, so the sender's own post
 * does not show as unread.
 */
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Alliances.Commands
{
	public class AllianceWallAddCmd : AllianceCmd<AllianceWallMessage, AllianceWallMessage>
	{
		public AllianceWallAddCmd(AllianceWallMessage message)
		{
			this.Init("AddWallMessage", message);
		}

		protected override void OnOkPartial(AllianceWallMessage output)
		{
			using (UserEditContext userEditContext = AppModel.EditUser())
			{
				userEditContext.Alliance.Wall.AddMessage(output, false);
				userEditContext.Alliance.Wall.MarkMessageAsRead(output.Id);
			}
		}
	}
}
