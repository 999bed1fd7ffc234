/*
 * Holds the user's trading offers and syncs them from server state. The list is swapped in whole,
 * with a change event, only when the offer count or the ordered ids differ.
 */
using System.Collections.Generic;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Trading
{
	public class TradingCenter : IUpdatable<TradingCenter>
	{
		[Json("o")]
		public List<TradingOffer> Offers = new List<TradingOffer>();

		public void Update(UserEditContext user, TradingCenter other)
		{
			// When the counts differ, the list is replaced first; the loop below then compares the
			// list with itself and finds no further differences.
			if (Offers.Count != other.Offers.Count)
				UpdateOffers(user, other.Offers);
			for (int i = 0; i < other.Offers.Count; ++i)
			{
				// Equal ids in the same order are treated as unchanged, even if other offer fields
				// differ.
				if (Offers[i].Id != other.Offers[i].Id)
				{
					UpdateOffers(user, other.Offers);
					break;
				}
			}
		}

		private void UpdateOffers(UserEditContext user, List<TradingOffer> other)
		{
			// The incoming list object is adopted as is, rather than copied.
			Offers = other;
			user.Trading.OnOffersChanged.Enqueue(Offers);
		}

		public int CalcHash()
		{
			return UpdatableUtils.CalcHash(Offers, o => o.CalcHash());
		}
	}
}
