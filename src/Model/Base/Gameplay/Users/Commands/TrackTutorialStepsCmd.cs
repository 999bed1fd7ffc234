/*
 * Reports a list of completed tutorial steps to the server under TrackTutorialSteps, serialized as
 * field "s". Success and fault replies both have empty handlers, so the client does nothing with
 * the outcome of a report.
 */
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Network.GameServer;
using Assets.Model.Base.Network.GameServer.Dto;

namespace Assets.Model.Base.Gameplay.Users.Commands
{
	public class TrackTutorialStepsCmd : GameCmd<TrackTutorialStepsCmd.Input, Void>
	{
		public TrackTutorialStepsCmd(List<UserTutorialState> steps)
		{
			Init("TrackTutorialSteps", new Input {CompletedSteps = steps});
		}

		protected override void OnOk(Void result)
		{

		}

        protected override void OnError(FaultDto faultDto)
        {
            
        }

        public class Input
        {
            [Json.JsonAttribute("s")]
            public List<UserTutorialState> CompletedSteps;
        }
	}
}
