/*
 * Sends the user's app rating to the server as field "r" under SetAppRate; a successful reply
 * changes nothing locally.
 */
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Users.Commands
{
	class SetAppRateCmd : GameCmd<SetAppRateCmd.Input, Void>
	{
		public SetAppRateCmd(AppRateResult rate)
		{
			Init("SetAppRate", new Input {Rate = rate});
		}

		protected override void OnOk(Void result)
		{
			
		}

		public class Input
		{
			[Json.JsonAttribute("r")]
			public AppRateResult Rate;
		}
	}
}
