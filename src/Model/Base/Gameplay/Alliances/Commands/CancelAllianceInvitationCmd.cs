/*
 * Withdraws an invitation the alliance sent to a user. The server receives only the invited user's
 * id, and after success the full invitation object kept by the command is removed from the
 * alliance's membership data.
 */
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Alliances.Commands
{
	public class CancelAllianceInvitationCmd : AllianceCmd<long>
	{
		private readonly AllianceInvitation _invitation;

		public CancelAllianceInvitationCmd(AllianceInvitation invitation)
		{
			this._invitation = invitation;
			this.Init("Alliance.CancelInvitation", invitation.UserId);
		}

		protected override void OnOkPartial()
		{
			using (UserEditContext userEditContext = AppModel.EditUser())
			{
				userEditContext.Alliance.Membership.RemoveInvitation(this._invitation);
			}
		}
	}
}
