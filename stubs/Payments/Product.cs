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
        // The name is spelt with Cyrillic "С" letters, as its caller spells it.
        public string СurrencyСode;
    }
}
