/*
 * Sends an edited wall message and, only after the server accepts it, raises the message's
 * revision and applies the request's message to the local wall.
 */
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Alliances.Commands
{
	public class AllianceWallEditCmd : AllianceCmd<AllianceWallMessage>
	{
		public AllianceWallEditCmd(AllianceWallMessage message)
		{
			this.Init("EditWallMessage", message);
		}

		protected override void OnOkPartial()
		{
			using (UserEditContext userEditContext = AppModel.EditUser())
			{
				AllianceWallMessage value = this.Request.Value;
				// Incremented through the request object only after success, so a failed edit
				// leaves the revision unchanged.
				value.Revision++;
				userEditContext.Alliance.Wall.EditMessage(this.Request.Value);
			}
		}
	}
}
