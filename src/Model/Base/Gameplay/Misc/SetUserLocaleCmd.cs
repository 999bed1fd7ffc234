/*
 * Asks the server to set the user's locale. On success it updates the locale in the game-server
 * credentials, then saves the device locale through the main-thread dispatcher.
 */
using System;
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Network.GameServer;
using Void = Assets.Model.Base.Network.GameServer.Void;

namespace Assets.Model.Base.Gameplay.Misc
{
	public class SetUserLocaleCmd : GameCmd<string, Void>
	{
		private readonly string _locale;

		public SetUserLocaleCmd(string locale)
		{
			EventCategory = EventCategory.Settings;
			_locale = locale;
			Init("SetUserLocale", locale);
		}

		protected override void OnOk(Void result)
		{
			// A null or empty locale is rejected only when the reply arrives, before any local
			// setting is touched.
			if (string.IsNullOrEmpty(_locale))
			{
				throw new NullReferenceException("SetUserLocaleCmd: _locale is null or empty.");
			}
			AppModel.Settings.GameServer.Credentials.UpdateLocale(_locale);
			AppModel.MainThread.DispatchOrEnqueue("UpdateLocaleSettings", () => AppModel.Settings.SaveDeviceLocale(_locale));

		}
	}

}
