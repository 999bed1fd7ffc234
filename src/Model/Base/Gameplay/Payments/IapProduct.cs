/*
 * A purchasable in-app product read from JSON with short keys. Price and PriceAmount are marked
 * JsonSkip and so take no part in JSON mapping. Weight and CurrencyCode use keys that begin with a
 * dot.
 */
namespace Assets.Model.Base.Gameplay.Payments
{
    public class IapProduct
    {
        public IapProduct()
        {
        }

        [Json.Json("c")]
        public int PaymentBundleId;

        [Json.Json("n")]
        public string ReferenceName;

        [Json.Json("i")]
        public string ProductId;

        [Json.Json("g")]
        public long GoldMoney;

        [Json.Json("b")]
        public long GoldMoneyBonus;

        [Json.Json("a")]
        public double Amount;

        [Json.Json("h")]
        public bool IsHidden;

        [Json.Json("p")]
        public int PurchaseTier;

        [Json.Json("e")]
        public int Economy;

        [Json.Json("bo")]
        public bool IsBestOffer;

        [Json.Json("po")]
        public bool IsPopularOffer;

        /// <summary>
        /// Nullable, so a product with no discount is told apart from one with a discount of 0.
        /// </summary>
        [Json.Json("d")]
        public int? DiscountPercent;

        [Json.Json(".w")]
        public int Weight;

        [Json.Json(".cc")]
        public string CurrencyCode;

        [Json.JsonSkip]
        public string Price;

        [Json.JsonSkip]
        public double PriceAmount;
    }
}
