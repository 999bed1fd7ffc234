/*
 * Requests the server's list of available alliance logos, sending no input; OnOk does nothing with
 * the returned strings.
 */
using System.Collections.Generic;
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Alliances.Commands
{
	public class GetAvailableLogosCmd : GameCmd<Void, List<string>>
	{
		public GetAvailableLogosCmd()
		{
			Init("Alliance.GetAvailableLogos", null);
		}

		protected override void OnOk(List<string> result)
		{
		}
	}
}
