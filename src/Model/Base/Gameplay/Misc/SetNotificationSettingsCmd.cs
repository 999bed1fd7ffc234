/*
 * Sends a map of integer notification settings to "UnityNotificationManager.SaveSettings" as a
 * command with no result, tagged Settings. Success changes nothing locally.
 */
using System.Collections.Generic;
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Misc
{
	public class SetNotificationSettingsCmd : GameCmdNoResult<SetNotificationSettingsCmd.Input>
	{
		private readonly Input _input;

		public SetNotificationSettingsCmd(Dictionary<int, int> settings)
		{
			EventCategory = EventCategory.Settings;
			_input = new Input { Settings = settings };
			Init("UnityNotificationManager.SaveSettings", _input);
		}

		protected override void OnOk()
		{
		}

		public class Input
		{
			/// <summary>
			/// Serialized under the JSON key "s".
			/// </summary>
			[Json("s")]
			public Dictionary<int, int> Settings;
		}
	}
}
