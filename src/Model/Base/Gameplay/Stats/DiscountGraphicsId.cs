/*
 * Discount graphics ids with None at zero, the default, then one to three.
 */
namespace Assets.Model.Base.Gameplay.Stats {
    public enum DiscountGraphicsId {
        None = 0,
        Treasure = 1,
        FirstDeposit = 2,
        TriggerPromotion = 3,
    }
}
