/*
 * Publishes a new trading offer after the trading rules pass, and stores it locally under the id
 * the server returns.
 */
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Trading.Commands
{
	public class AddTradingOfferCmd : UserEditCmd<TradingOffer, long>
	{
		public AddTradingOfferCmd(TradingOffer offer)
		{
			Init("TradingOffers.AddOffer", offer);
		}

		protected override void Validate(UserReadContext user, TradingOffer offer)
		{
			user.Trading.ValidateOffer(user, offer);
		}

		protected override void Edit(UserEditContext user, TradingOffer offer, long id)
		{
			// Caravans are reset to zero before the offer's goods are loaded into the user's
			// units.
			offer.OfferInfo.NumberOfCaravans = 0;
			user.Units.LoadInfo(offer.OfferInfo);

			offer.Id = id;
			user.Trading.AddOffer(offer);
		}
	}
}
