using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Payments;
using Assets.Model.Base.Gameplay.Quests;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Model.Base.Gameplay.Stats;

namespace Assets.ViewModel.Base.Forms.Bank
{
    /// <summary>
    /// A treasure offer of the bank: more crystals for the same price (crystals discount) or the
    /// same crystals for less (money discount).
    /// </summary>
    public class BankItemSpecialOffer : BankItemComplex
    {
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Returns false for any other discount kind, and for a money discount that has no regular
        /// product to compare with unless its old price is given as fake.
        /// </summary>
        protected override bool DoSet(UserReadContext user, DiscountQuestData discountData, IapProduct oldProduct, IapProduct newProduct)
        {
            if (!string.IsNullOrEmpty(discountData.Icon2))
                UrlCrystalIcon.Set(discountData.Icon2);
            else
                Tier.Set(newProduct.PurchaseTier - 1);

            var bonusGold = discountData.Bonuses != null && discountData.Bonuses.Resources != null
                ? discountData.Bonuses.Resources.GoldMoney
                : 0;
            NewPrice.Set(Discount.GetProductPrice(newProduct));

            switch (Discount.KindId)
            {
                case DiscountKindId.CrystalsDiscount:
                    OldAmount.Set((int) newProduct.GoldMoney);
                    NewAmount.Set((int) (newProduct.GoldMoney + bonusGold));
                    SaleLabel.Set("SALE\n+" + Discount.DiscountPercent + "%");
                    ShowOldAmount.Set(true);
                    ShowOldPrice.Set(false);
                    return true;

                case DiscountKindId.MoneyDiscount:
                    if (oldProduct == null && !Discount.IsOldPriceFake)
                        return false;

                    NewAmount.Set((int) (newProduct.GoldMoney + bonusGold));
                    OldPrice.Set(Discount.GetOldPrice(newProduct, oldProduct));
                    SaleLabel.Set("SALE\n-" + Discount.DiscountPercent + "%");
                    ShowOldAmount.Set(false);
                    ShowOldPrice.Set(true);
                    return true;

                default:
                    Log.ErrorFormat("Discount KindId {0} is not a special offer. Quest id: {1}.", Discount.KindId, discountData.QuestId);
                    return false;
            }
        }
    }
}
