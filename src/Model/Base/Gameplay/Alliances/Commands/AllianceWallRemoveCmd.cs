/*
 * Asks the server to remove a wall message by id and, only after success, deletes the message with
 * that same id from the local wall.
 */
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Alliances.Commands
{
	public class AllianceWallRemoveCmd : AllianceCmd<long>
	{
		public AllianceWallRemoveCmd(long messageId)
		{
			this.Init("RemoveWallMessage", messageId);
		}

		protected override void OnOkPartial()
		{
			using (UserEditContext userEditContext = AppModel.EditUser())
			{
				userEditContext.Alliance.Wall.DeleteMessage(this.Request.Value, false);
			}
		}
	}
}
