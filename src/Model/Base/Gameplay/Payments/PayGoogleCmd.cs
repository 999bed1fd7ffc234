/*
 * Sends Google purchases as the MakeGooglePayment command. Each purchase becomes a
 * GooglePurchaseDto holding its original JSON, signature, Android currency code and amount, with
 * an optional bundle name alongside.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Dependencies.Payments;

namespace Assets.Model.Base.Gameplay.Payments
{
    public class PayGoogleCmd : BasePayCmd<PayGoogleCmd.Input>
    {
        public PayGoogleCmd(List<Purchase> purchases, string bundleName = null)
            : base(purchases)
        {
            Init("MakeGooglePayment", new Input
            {
                BundleName = bundleName,
                Purchases = Purchases.Select(p=>new GooglePurchaseDto{
                    PurchaseData = p.OriginalJson,
                    PurchaseDataSignature = p.Signature,
                    CurrencyCode = p.CurrencyCodeAndroid,
                    OriginalAmount = p.OriginalAmount
                }).ToList()
            });
        }

        public class GooglePurchaseDto
        {
            [Json.Json("d")]
            public string PurchaseData;
            [Json.Json("s")]
            public string PurchaseDataSignature;

            [Json.Json(".cc")]
            public string CurrencyCode;
            [Json.Json(".oa")]
            public double OriginalAmount;
        }

        /// <summary>
        /// There is no separate receipt field: purchase data and its signature travel with each
        /// purchase.
        /// </summary>
        public class Input
        {
            [Json.Json("a")]
            public string BundleName;
            [Json.Json("p")]
            public List<GooglePurchaseDto> Purchases;
        }
    }
}
