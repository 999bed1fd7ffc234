/*
 * Defines the query for trading offers, covering sorting, paging, distance range, type, owner,
 * rate, resource and drawing filters, and a command that sends it. The hash combines every field
 * in order, so changing any filter changes it.
 */
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Technologies;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Trading.Commands
{
	public class GetOffersDto
	{
		[Json("p")]
		public OfferOrderMode OrderMode;

		[Json("i")]
		public int FromIndex;

		[Json("m")]
		public long MinDistance;

		[Json("r")]
		public long MaxDistance;

		[Json("c")]
		public int Count;

        [Json("f")]
	    public OfferTypeFilter OfferTypeFilter;

        [Json("t")]
	    public OfferTypeFilter SearchTypeFilter;

        [Json("s")]
	    public OfferSubTypeFilter SubTypeFilter;

        [Json("o")]
        public OfferOnwerFilter OnwerFilter;

		[Json("a")]
		public List<long> AllianceMates;

        [Json("e")]
	    public OfferRateFilter RateFilter;

        [Json("n")]
	    public long ResOfferedMinFilter;

        [Json("x")]
	    public long ResOfferedMaxFilter;

        [Json("d")]
	    public List<DrawingPart> DrawingPartsOfferedFilter;

        [Json("g")]
	    public List<DrawingPart> DrawingPartsSearchedFilter;

		/// <summary>
		/// Each scalar field is mixed in with multiply-by-397 and xor. Overflow wraps, since C#
		/// arithmetic is unchecked by default.
		/// </summary>
		public override int GetHashCode()
		{
			var ret = OrderMode.GetHashCode();
			ret = (ret * 397) ^ FromIndex.GetHashCode();
			ret = (ret * 397) ^ MinDistance.GetHashCode();
			ret = (ret * 397) ^ MaxDistance.GetHashCode();
			ret = (ret * 397) ^ Count.GetHashCode();
            ret = (ret * 397) ^ OfferTypeFilter.GetHashCode();
			ret = (ret * 397) ^ SearchTypeFilter.GetHashCode();
			ret = (ret * 397) ^ SubTypeFilter.GetHashCode();
			ret = (ret * 397) ^ OnwerFilter.GetHashCode();
			// A null list adds nothing, so a null list and an empty list give the same hash.
			if (AllianceMates != null)
			{
				for (int i = 0; i < AllianceMates.Count; ++i)
				{
					// Parsed as ret + ((ret * 397) ^ value), which is order-sensitive. With ret 1
					// and value 2: 397 ^ 2 = 399, so ret becomes 400.
					ret += ret * 397 ^ AllianceMates[i].GetHashCode();
				}
			}
            ret = (ret * 397) ^ RateFilter.GetHashCode();
			ret = (ret * 397) ^ ResOfferedMinFilter.GetHashCode();
			ret = (ret * 397) ^ ResOfferedMaxFilter.GetHashCode();
			ret = AddListHash(DrawingPartsOfferedFilter, ret);
			ret = AddListHash(DrawingPartsSearchedFilter, ret);
			return ret;
		}

		/// <summary>
		/// Folds the list into the hash with the same step as AllianceMates, in list order. A null
		/// list leaves the hash unchanged.
		/// </summary>
		private int AddListHash(List<DrawingPart> list, int currentHash)
		{
			if (list == null)
				return currentHash;
			for (int i = 0; i < list.Count; ++i)
			{
				currentHash += (currentHash * 397) ^ list[i].GetHashCode();
			}
			return currentHash;
		}
	}

	public class GetTradingOffersCmd : GameCmd<GetOffersDto, GetTradingOffersCmd.Output>
	{
		public GetTradingOffersCmd(GetOffersDto dto)
		{
			Init("TradingOffers.GetOffers", dto);
		}

		/// <summary>
		/// Only the user notes from the reply are applied here; the offers and total count are left
		/// for the caller.
		/// </summary>
		protected override void OnOk(Output result)
		{
			AppModel.UserNotes.Update(result.UserNotes);
		}

		public class Output
		{
			[Json("c")]
			public int TotalCount;

			[Json("o")]
			public List<TradingOffer> Offers;

			[Json("n")]
			public List<UserNote> UserNotes;
		}
	}
}
