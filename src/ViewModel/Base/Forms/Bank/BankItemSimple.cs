/*
 * View model for one plain bank product, filled through ISettableContext from an IapProduct. It
 * exposes the amount, tier, price and title, and it buys the stored product on click.
 */
using Assets.Model.Base.Gameplay.Payments;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Common.Misc;

namespace Assets.ViewModel.Base.Forms.Bank
{
    public class BankItemSimple : SimpleContext, ISettableContext<IapProduct>
    {
        public readonly IntProperty Tier = new IntProperty();
        public readonly LongProperty Amount = new LongProperty();
        public readonly StringProperty Price = new StringProperty();
        public readonly StringProperty OfferTitle = new StringProperty();

        public BankItemSimple()
        { }

        public string ProductId
        {
            // Falls back to an empty string when the product has no id.
            get { return Product.ProductId ?? string.Empty;}
        }

        public int ProductWeight
        {
            get { return Product.Weight; }
        }

        public IapProduct Product { get; private set; }

        public void Set(IapProduct product)
        {
            // A null product is ignored, and all properties keep their previous values.
            if (product == null)
            {
                return;
            }

            Product = product;
            Amount.Set(product.GoldMoney);
            // The tier is shifted down by one, so a PurchaseTier of 3 is shown as Tier 2.
            Tier.Set(Product.PurchaseTier - 1);
            // When the store price is null or empty, the text is built from Amount instead, so an
            // Amount of 4.99 shows as "4.99 USD".
            Price.Set(!string.IsNullOrEmpty(product.Price) ? product.Price : string.Format("{0} USD", product.Amount));
            // The title is looked up in the static IapTitles table by the product id.
            OfferTitle.Set(StaticData.Current.IapTitles[product.ProductId]);
        }

        public void OnClickBuy()
        {
            PurchaseHelper.TryPurchase(Product);
        }
    }
}
