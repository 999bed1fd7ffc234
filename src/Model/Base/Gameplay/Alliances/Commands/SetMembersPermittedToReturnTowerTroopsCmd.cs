/*
 * Sends the IDs of the members allowed to return tower troops, routed to the current user's
 * alliance segment. On success it stores that list in the local tower data.
 */
using System.Collections.Generic;
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Alliances.Commands
{
	public class SetMembersPermittedToReturnTowerTroopsCmd : AllianceCmd<List<long>>
	{
		private readonly List<long> _membersIds;

		public SetMembersPermittedToReturnTowerTroopsCmd(List<long> membersIds)
		{
			_membersIds = membersIds;
			// Opens a read context only to get the segment ID used for routing.
			using (var userCtx = AppModel.ReadUserOrUseCurrent())
			{
				Init("SetMembersPermittedToReturnTowerTroops", membersIds).SetSegment(userCtx.Alliance.SegmentId);
			}
			
		}

		protected override void OnOkPartial()
		{
			using (var userCtx = AppModel.EditUser())
			{
				// Stores the caller's list reference itself, the same list that was sent.
				userCtx.Alliance.Towers.MembersPermittedToReturnTowerTroops = _membersIds;
			}
		}
	}
}
