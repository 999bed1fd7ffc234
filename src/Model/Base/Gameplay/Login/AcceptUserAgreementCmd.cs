using System.Collections.Generic;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Login
{
	/// <summary>
	/// Accepts the listed user agreements. The reply's token is what later requests show as proof;
	/// the caller keeps it.
	/// </summary>
	public class AcceptUserAgreementCmd : GameCmd<List<int>, AcceptUserAgreementCmd.Output>
	{
		public AcceptUserAgreementCmd(List<int> agreements)
		{
			this.Init("AcceptUserAgreement", agreements);
		}

		protected override void OnOk(Output result) { }

		public class Output
		{
			[JsonAttribute("t")]
			public string Token;
		}
	}
}
