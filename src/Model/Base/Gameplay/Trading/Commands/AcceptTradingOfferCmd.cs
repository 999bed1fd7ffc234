/*
 * Accepts another player's trading offer. Validation rejects the user's own offers and then runs
 * the trading rules, and a success shows a notification and adds the returned unit.
 */
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Trading.Commands
{
	public class AcceptTradingOfferCmd : UserEditCmd<AcceptTradingOfferCmd.Input, Units.Unit>
	{
		public AcceptTradingOfferCmd(TradingOffer offer)
		{
			EventCategory = EventCategory.Buildings;
			Init("TradingOffers.AcceptOffer", new Input { Offer = offer });
		}

		protected override void Validate(UserReadContext user, Input dto)
		{
			// Compares the offer's owner with the current user, because accepting your own offer
			// is refused.
			if (dto.Offer.UserId == user.Id)
				throw new ClientLogicException("You cannot accept own offer");

			user.Trading.ValidateOffer(user, dto.Offer);
		}

		protected override void Edit(UserEditContext user, Input dto, Units.Unit unit)
		{
			AppModel.Notifications.Push("forms-formTradeGate_tradeOfferItemRendererView_offer_accepted", NotificationGroupId.Rewards);            
			// The offer's search info is loaded into the units before the received unit is added.
			user.Units.LoadInfo(dto.Offer.SearchInfo);
			user.Units.Add(unit);
		}

		public class Input
		{
			[Json("o")]
			public TradingOffer Offer;
		}
	}
}
