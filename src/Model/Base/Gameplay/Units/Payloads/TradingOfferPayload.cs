using Json;

namespace Assets.Model.Base.Gameplay.Units.Payloads
{
	/// <summary>
	/// A caravan unit that delivers an accepted trading offer.
	/// </summary>
	public class TradingOfferPayload
	{
		[Json.Json("i")]
		public long OfferId;

		public override int GetHashCode()
		{
			return OfferId.GetHashCode();
		}
	}
}
