/*
 * A single boost type, BoostValue1, numbered one; zero names no member.
 */
namespace Assets.Model.Base.Gameplay.Shop.BlackMarket.Data {
    public enum ExtraFavoriteUsersBoostTypeId {
        BoostValue1 = 1
    }
}
