// Stand-in for the payments device plug-in's Purchase (Assets.Dependencies.Payments): one store
// purchase, as the store reports it.
namespace Assets.Dependencies.Payments
{
    public class Purchase
    {
        public string ProductId;
        public string OrderId;
        public string DeveloperPayload;
        /// <summary>
        /// Milliseconds since 1970-01-01 UTC.
        /// </summary>
        public long PurchaseTime;
        public string OriginalJson;
        public string Signature;
        /// <summary>
        /// The store account that made the purchase (Amazon).
        /// </summary>
        public string UserId;

        /// <summary>
        /// Filled in by the game from its product list before validation.
        /// </summary>
        public string CurrencyCodeAndroid;
        public string CurrencyCodeiOS;
        public double OriginalAmount;

        public override string ToString()
        {
            return string.Format("Purchase [ProductId={0}, OrderId={1}, Payload={2}, Time={3}]",
                ProductId, OrderId, DeveloperPayload, PurchaseTime);
        }
    }
}
