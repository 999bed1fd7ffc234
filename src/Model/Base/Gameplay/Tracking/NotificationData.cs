/*
 * A serializable record of one notification's tracking state: identity, receipt, type, campaign,
 * action, push status and failure flag, each under a one-letter key.
 */
using Json;

namespace Assets.Model.Base.Gameplay.Tracking
{
	public class NotificationData
	{
		[Json("i")]
		public string Id;

		[Json("d")]
		public long ReceivingDate;

		[Json("l")]
		public bool IsLocal;

		[Json("t")]
		public int TypeId;

		[Json("c")]
		public int CampaignId;

		[Json("a")]
		public int ActionId;

		[Json("s")]
		public int ClientPushStatus;

		[Json("f")]
		public bool IsFailed;
	}
}
