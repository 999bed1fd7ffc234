/*
 * Sends several notification actions in one call, reusing the single-action Input for each
 * element, and logs how many there are. The actions list must not be null because its Count is
 * read for the log.
 */
using System.Collections.Generic;
using System.Reflection;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Network.GameServer;
using JetBrains.Annotations;
using Json;

namespace Assets.Model.Base.Gameplay.Tracking
{
	public class LogNotificationClientActionsCmd : GameCmdNoResult<LogNotificationClientActionsCmd.Input>
	{
		public LogNotificationClientActionsCmd(List<LogNotificationClientActionCmd.Input> actions)
		{
			Init("NotificationManager.LogNotificationClientActions",
				new Input
				{
					Actions = actions,
					Settings = null
				});
			Log.InfoFormat("Tracking {0} notifications", actions.Count);
		}

		public class Input
		{
			[Json("a")]
			public List<LogNotificationClientActionCmd.Input> Actions;

			[Json("s"), CanBeNull]
			public Dictionary<int, int> Settings;

		}

		protected override void OnOk()
		{
		}

		private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
	}
}
