/*
 * Carries a discounted deposit offer and rebuilds a crossed-out original price string for display.
 * GetOldPrice returns the old product's store price, or, when that price is flagged fake or
 * missing, divides the new price by the remaining percentage and dresses the number in the new
 * price's currency text through ImitateCurrencyOnPrice.
 */
using System.Text;
using System.Text.RegularExpressions;
using Assets.Model.Base.Gameplay.Payments;
using Assets.Model.Base.Gameplay.Stats;
using Json;

namespace Assets.Model.Base.Gameplay.Quests.Data {
    public class QuestDepositDiscount {
        [JsonAttribute("t")] public DepositType Type;
        [JsonAttribute("o")] public double AmountOld;
        [JsonAttribute("n")] public double AmountNew;
        [JsonAttribute(".ki")] public DiscountKindId KindId;

        [JsonAttribute("g")] public long GoldMoney;
        [JsonAttribute("b")] public long GoldMoneyBonus;

        [JsonAttribute("c")] public int PaymentBundleId;
        [JsonAttribute(".g")] public DiscountGraphicsId GraphicsId;

        [JsonAttribute("i")] public string ProductId;
        [JsonAttribute(".e")] public int CrystalsEquivalent;
        [JsonAttribute(".o")] public bool? OldPriceFake;

        [JsonAttribute(".dp")] public int DiscountPercent;
        [JsonAttribute(".t")] public UserPromotionOffer PromotionOffer;

        public bool IsOldPriceFake {
            // A missing flag counts as not fake.
            get { return OldPriceFake.HasValue && OldPriceFake.Value; }
        }

        public bool IsTrigger {
            get { return PromotionOffer != null 
                && PromotionOffer.TypeId == PromotionOfferTypeId.Trigger; }
        }

        /// <summary>
        /// Example: PriceAmount 4.99 with DiscountPercent 50 gives 4.99 / 0.5 = 9.98, and a store
        /// price "$4.99" turns it into "$9.98".
        /// </summary>
        public string GetOldPrice(IapProduct newProduct, IapProduct oldProduct) {
            if (!IsOldPriceFake && !string.IsNullOrEmpty(oldProduct.Price)) return oldProduct.Price;
            if (!string.IsNullOrEmpty(newProduct.Price)) {
                double amountWithDiscount = newProduct.PriceAmount;
                int? newPricePercents = 100 - newProduct.DiscountPercent;
                double amountWithoutDiscount = amountWithDiscount / (newPricePercents.Value / 100.0);
                return ImitateCurrencyOnPrice(amountWithoutDiscount.ToString("F"), newProduct.Price);
            } else {
                double amountWithDiscount = newProduct.Amount;
                int? newPricePercents = 100 - newProduct.DiscountPercent;
                double amountWithoutDiscount = amountWithDiscount / (newPricePercents.Value / 100.0);
                return ImitateCurrencyOnPrice(amountWithoutDiscount.ToString("F"), string.Format("{0} USD", newProduct.Amount));
            }
        }

        public string GetProductPrice(IapProduct product) {
            return string.IsNullOrEmpty(product.Price) ? string.Format("{0} USD", product.Amount) : product.Price;
        }

        private string ImitateCurrencyOnPrice(string valueWithoutCurrency, string original) {
            var sb = new StringBuilder(valueWithoutCurrency);
            // The greedy pattern spans from the first digit to the last one and needs at least two
            // digits, and the unescaped dot matches any character; with no match the bare number
            // is returned.
            MatchCollection matches = Regex.Matches(original, "[0-9]+.*[0-9]+");
            if (matches.Count == 0) { return sb.ToString(); }
            // A number at the start keeps the original's suffix, so "4.99 €" gives "9.98 €";
            // otherwise the prefix before the number is prepended.
            if (matches[0].Index == 0) { sb.Append(original.Substring(matches[0].Length)); }
            else { sb.Insert(0, original.Substring(0, matches[0].Index)); }
            return sb.ToString();
        }
    }
}
