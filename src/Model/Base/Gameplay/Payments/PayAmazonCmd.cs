/*
 * Sends an Amazon purchase as the MakeAmazonPayment command, carrying the item id, store user id
 * and receipt id. The purchases list goes only to the base class and is not part of the input.
 */
using System.Collections.Generic;
using Assets.Dependencies.Payments;

namespace Assets.Model.Base.Gameplay.Payments
{
    public class PayAmazonCmd : BasePayCmd<PayAmazonCmd.Input>
    {
        public PayAmazonCmd(List<Purchase> purchases, string itemId, string userId, string receiptId)
            : base(purchases)
        {
            Init("MakeAmazonPayment", new Input
            {
                ItemId = itemId,
                UserId = userId,
                ReceiptId = receiptId
            });
        }

        /// <summary>
        /// Request body for MakeAmazonPayment, with single-letter JSON keys.
        /// </summary>
        public class Input
        {
            [Json.Json("a")]
            public string ItemId;
            [Json.Json("i")]
            public string UserId;
            [Json.Json("r")]
            public string ReceiptId;
        }
    }
}
