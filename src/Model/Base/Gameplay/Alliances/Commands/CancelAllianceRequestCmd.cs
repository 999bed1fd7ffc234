/*
 * Withdraws the user's own request to join an alliance optimistically. The request is removed
 * locally before the server answers, and it is added back from the kept object if the command has
 * to be undone.
 */
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Alliances.Commands
{
	public class CancelAllianceRequestCmd : UserEditCmd<long, Void>
	{
		/// <summary>
		/// Kept whole so that Undo can restore the exact request, not just its alliance id.
		/// </summary>
		private readonly UserAllianceRequest _request;

		public CancelAllianceRequestCmd(UserAllianceRequest request)
		{
			base.EventCategory = EventCategory.Alliance;
			this._request = request;
			this.Init("Alliance.CancelRequest", request.AllianceId);
		}

		protected override void PreEdit(UserEditContext user, long input)
		{
			user.Alliance.RemoveUserRequest(this._request.AllianceId);
		}

		protected override bool Undo(UserEditContext user, long input)
		{
			user.Alliance.AddUserRequest(this._request);
			return false;
		}
	}
}
