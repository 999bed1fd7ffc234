/*
 * Sends a leave request for the given alliance, routed to that alliance's segment. On success it
 * updates the local user's alliance state in one of two ways, depending on the user's rank.
 */
using System;
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Alliances.Commands
{
	public class LeaveAllianceCmd : GameCmd<long, LeaveAllianceCmd.Output>
	{

		public class Output
		{
			[JsonAttribute("t")]
			public DateTime DeletionTime; //Deletion time
		}

		public LeaveAllianceCmd(long allianceId)
		{
			EventCategory = EventCategory.Alliance;
			// Reads AppModel.AllianceNotes[allianceId].SegmentId during construction, so a note
			// for this alliance has to be cached before the command is created.
			Init("LeaveAlliance", allianceId).SetSegment(AppModel.AllianceNotes[allianceId].SegmentId);
		}

		protected override void OnOk(Output result)
		{
			using (var userCtx = AppModel.EditUser())
			{
				// A leader's alliance is only marked as being deleted, and a change event is
				// queued. Any other rank has its alliance ID and rank cleared to null.
				if (userCtx.Alliance.UserRankId == AllianceMemberRankId.Leader)
				{
					userCtx.Alliance.DeletionInProgress = true;
					userCtx.Alliance.OnChanged.Enqueue();
				}
				else
				{
					userCtx.Alliance.UserAllianceId = null;
					userCtx.Alliance.UserRankId = null;
				}
			}
		}
	}
}
