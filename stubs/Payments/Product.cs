// Stand-in for the payments device plug-in's Product (Assets.Dependencies.Payments): a store
// product's details.
namespace Assets.Dependencies.Payments
{
    public class Product
    {
        public string Sku;
        public string Title;
        public string Price;
        public string FormatedPrice;
        public string CurrencyCode;
    }
}
