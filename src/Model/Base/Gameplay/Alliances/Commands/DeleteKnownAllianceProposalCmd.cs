/*
 * Deletes the pending known-alliance proposal on the server and then clears it locally. Its
 * analytics category is set to None instead of Alliance.
 */
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Alliances.Commands
{
	public class DeleteKnownAllianceProposalCmd : AllianceCmd
	{
		public DeleteKnownAllianceProposalCmd()
		{
			base.EventCategory = EventCategory.None;
			this.Init("Alliance.DeleteKnownAllianceProposal");
		}

		protected override void OnOkPartial()
		{
			using (UserEditContext userEditContext = AppModel.EditUser())
			{
				userEditContext.Alliance.KnownAlliances.Proposal = null;
			}
		}
	}
}
