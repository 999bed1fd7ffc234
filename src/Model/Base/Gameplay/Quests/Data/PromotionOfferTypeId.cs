/*
 * Promotion offer types numbered one to four; zero matches no member.
 */
namespace Assets.Model.Base.Gameplay.Quests.Data {
    public enum PromotionOfferTypeId {
        Trigger = 1,
        BankPackages = 2,
        AgrressiveDiscounts = 3,
        SpecialSales = 4,
    }
}
