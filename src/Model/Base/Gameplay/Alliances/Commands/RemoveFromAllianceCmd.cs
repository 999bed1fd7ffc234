/*
 * Asks the server to remove a member, identified by user ID. Once the server confirms, it removes
 * that same member object from the local membership.
 */
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Alliances.Commands
{
	public class RemoveFromAllianceCmd : AllianceCmd<long>
	{
		/// <summary>
		/// Holds the whole member object, so that OnOkPartial removes exactly the instance that was
		/// passed in; only UserId is sent to the server.
		/// </summary>
		private readonly AllianceMember _member;

		public RemoveFromAllianceCmd(AllianceMember member)
		{
			_member = member;
			Init("Alliance.RemoveFromAlliance", member.UserId);
		}

		protected override void OnOkPartial()
		{
			using (var userCtx = AppModel.EditUser())
				userCtx.Alliance.Membership.RemoveMember(_member);
		}
	}
}
