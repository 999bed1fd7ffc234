/*
 * Reports one action a user took on a push or local notification, with its type, campaign and
 * receiving time, and logs the type id when the command is built. Its Input is also the element
 * type of the batch command.
 */
using System;
using System.Reflection;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Network.GameServer;
using JetBrains.Annotations;
using Json;

namespace Assets.Model.Base.Gameplay.Tracking
{
	public class LogNotificationClientActionCmd : UserCmdNoResult<LogNotificationClientActionCmd.Input>
	{
		public LogNotificationClientActionCmd(int typeId, int campaignId, PushNotificationClientActionId status, bool isLocal,
											   DateTime receivingTime)
		{
			Init("NotificationManager.LogNotificationClientAction",
				    new Input
				    {
						PushNotificationTypeId = typeId,
						CampaignId = campaignId,
						ClientStatus = status,
						IsLocal = isLocal,
						ReceivingTime = receivingTime
					});
			// Logs when the command is constructed, which happens before any reply.
			Log.InfoFormat("Tracking notification (id = {0})", typeId);
		}

		public class Input
		{
			[Json("t")]
            public int PushNotificationTypeId;

			[Json("c")]
			public int CampaignId;

			[Json("l")]
			public bool IsLocal;

			[Json("a")]
			public PushNotificationClientActionId ClientStatus;

			/// <summary>
			/// Nullable on the wire, though this constructor always gives it a value.
			/// </summary>
			[Json("r"), CanBeNull]
			public DateTime? ReceivingTime;
		}

		/// <summary>
		/// A static per-class logger, named after the declaring type found through reflection.
		/// </summary>
		private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
	}
}
