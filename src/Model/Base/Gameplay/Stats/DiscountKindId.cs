/*
 * Discount kinds numbered one to three; a default zero matches no member.
 */
namespace Assets.Model.Base.Gameplay.Stats {
    public enum DiscountKindId {
        ItemsDiscount = 1,
        CrystalsDiscount = 2,
        MoneyDiscount = 3,
    }
}
