/*
 * Cancels a pending alliance deletion, routed to the alliance's segment. On success it clears the
 * local deletion flag and time, then queues one change notification.
 */
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Alliances.Commands
{
	public class CancelDeleteAllianceCmd : GameCmd<long, Void>
	{
		public CancelDeleteAllianceCmd(long allianceId)
		{
			base.EventCategory = EventCategory.Alliance;
			// Unlike GetAllianceCmd, this reads the segment from the cached note without a null
			// check, so the alliance must already be in the notes cache.
			this.Init("CancelDeleteAlliance", allianceId).SetSegment(AppModel.AllianceNotes[allianceId].SegmentId);
		}

		protected override void OnOk(Void result)
		{
			using (UserEditContext userEditContext = AppModel.EditUser())
			{
				userEditContext.Alliance.DeletionInProgress = false;
				userEditContext.Alliance.DeletionTime = null;
				userEditContext.Alliance.OnChanged.Enqueue();
			}
		}
	}
}
