/*
 * Declines every join request the alliance has received and, after the server agrees, clears all
 * received requests locally in one call.
 */
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Alliances.Commands
{
	public class DeclineAllAllianceRequestsCmd : AllianceCmd
	{
		public DeclineAllAllianceRequestsCmd()
		{
			this.Init("Alliance.DeclineAllRequests");
		}

		protected override void OnOkPartial()
		{
			using (UserEditContext userEditContext = AppModel.EditUser())
			{
				userEditContext.Alliance.Membership.RemoveAllRequestReceived();
			}
		}
	}
}
