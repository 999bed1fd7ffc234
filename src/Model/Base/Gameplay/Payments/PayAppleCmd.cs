/*
 * Sends Apple purchases as the MakeApplePayment command. The request carries the receipt, an
 * optional bundle name and one ApplePurchaseDto per purchase, all built in the constructor.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Dependencies.Payments;

namespace Assets.Model.Base.Gameplay.Payments
{
    public class PayAppleCmd : BasePayCmd<PayAppleCmd.Input>
    {
        public PayAppleCmd(List<Purchase> purchases, string receipt, string bundleName = null)
            : base(purchases)
        {
            Init("MakeApplePayment", new Input
                {
                    BundleName = bundleName,
                    ReceiptData = receipt,
                    Purchases = Purchases.Select(p => new ApplePurchaseDto
                    { 
                        ProductId = p.ProductId,
                        TransactionId = p.OrderId,
                        DeveloperPayload = p.DeveloperPayload,
                        PurchaseDate = p.PurchaseTime,
                        CurrencyCode = p.CurrencyCodeiOS,
                        OriginalAmount = p.OriginalAmount
                    }).ToList()
                });
        }

        /// <summary>
        /// One Apple purchase as sent to the server. PurchaseDate is the purchase's PurchaseTime as
        /// a long.
        /// </summary>
        public class ApplePurchaseDto
        {
            [Json.Json("p")]
            public string ProductId;
            [Json.Json("t")]
            public string TransactionId;
            [Json.Json("dp")]
            public string DeveloperPayload;
            [Json.Json("pd")]
            public long PurchaseDate;

            [Json.Json(".cc")]
            public string CurrencyCode;
            [Json.Json(".oa")]
            public double OriginalAmount;
        }

        /// <summary>
        /// Request body: bundle name, per-purchase DTOs and the receipt data.
        /// </summary>
        public class Input
        {
            [Json.Json("a")]
            public string BundleName;
            [Json.Json("p")]
            public List<ApplePurchaseDto> Purchases;
            [Json.Json("d")]
            public string ReceiptData;
        }
    }
}
