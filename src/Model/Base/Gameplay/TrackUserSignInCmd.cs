/*
 * Sends a TrackUserSignIn command with the URL parameters and client info built from the device
 * settings. The DeviceType and LoginType fields stay at their defaults, and a successful reply
 * does nothing.
 */
using Assets.Model.Base.Gameplay.Login;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay
{
	public class TrackUserSignInCmd : GameCmd<TrackUserSignInCmd.Input, Void>
	{
		public TrackUserSignInCmd(string urlParams)
		{
			Init("TrackUserSignIn", new Input {UrlParams = urlParams, ClientInfo = new ClientInfo(AppModel.Settings.Device, urlParams)});
		}

	    public class Input
		{
			[Json("l")]
			public string UrlParams;

			[Json("d")]
			public string DeviceType;

			[Json("o")]
			public MobileLoginType LoginType;

			[Json("c")]
		    public ClientInfo ClientInfo;
		}

		protected override void OnOk(Void result)
		{
		}
	}
}
