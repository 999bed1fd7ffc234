/*
 * Declines an invitation the user received from an alliance, optimistically. The invitation is
 * removed locally by alliance id before the server answers, and the kept invitation object is
 * added back if the command is undone.
 */
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Alliances.Commands
{
	public class DeclineAllianceInvitationCmd : UserEditCmd<long, Void>
	{
		/// <summary>
		/// Kept whole so that Undo restores the full invitation, not just the alliance id sent to
		/// the server.
		/// </summary>
		private readonly UserAllianceInvitation _invitation;

		public DeclineAllianceInvitationCmd(UserAllianceInvitation invitation)
		{
			base.EventCategory = EventCategory.Alliance;
			this._invitation = invitation;
			this.Init("Alliance.DeclineInvitation", invitation.AllianceId);
		}

		protected override void PreEdit(UserEditContext user, long input)
		{
			user.Alliance.RemoveUserInvitation(this._invitation.AllianceId);
		}

		protected override bool Undo(UserEditContext user, long input)
		{
			user.Alliance.AddUserInvitation(this._invitation);
			return false;
		}
	}
}
