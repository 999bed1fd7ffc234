/*
 * Declines one user's request to join the alliance. The server receives only the requesting user's
 * id, and after success the kept request object is removed from the alliance's received requests.
 * Nothing changes locally before the reply.
 */
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Alliances.Commands
{
	public class DeclineAllianceRequestCmd : AllianceCmd<long>
	{
		private readonly AllianceRequest _allianceRequest;

		public DeclineAllianceRequestCmd(AllianceRequest allianceRequest)
		{
			base.EventCategory = EventCategory.Alliance;
			this._allianceRequest = allianceRequest;
			this.Init("Alliance.DeclineRequest", allianceRequest.UserId);
		}

		protected override void OnOkPartial()
		{
			using (UserEditContext userEditContext = AppModel.EditUser())
			{
				userEditContext.Alliance.Membership.RemoveRequestReceived(this._allianceRequest);
			}
		}
	}
}
