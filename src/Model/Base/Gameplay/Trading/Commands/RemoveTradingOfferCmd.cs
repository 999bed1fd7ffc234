/*
 * Withdraws one of the user's trading offers by id and releases the goods it held.
 */
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Trading.Commands
{
	public class RemoveTradingOfferCmd : UserEditCmd<long, Void>
	{
		public RemoveTradingOfferCmd(long offerId)
		{
			EventCategory = EventCategory.Buildings;
			Init("TradingOffers.RemoveOffer", offerId);
		}

		protected override void Edit(UserEditContext user, long offerId, Void output)
		{
			// The notification is pushed before the removal, even when no local offer matches the
			// id.
			AppModel.Notifications.Push("forms-formTradeGate_tradeOfferItemRendererView_offer_removed", NotificationGroupId.Rewards);            
			var offer = user.Trading.RemoveOffer(offerId);
			// Unloads only when a local offer was found and removed.
			if (offer != null)
				user.Units.UnloadInfo(offer.OfferInfo);
		}
	}
}
