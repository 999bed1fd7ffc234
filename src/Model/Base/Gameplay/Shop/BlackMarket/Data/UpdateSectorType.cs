/*
 * Sector updates: Rename one, SetAvatar two; zero, the default, matches neither.
 */
namespace Assets.Model.Base.Gameplay.Shop.BlackMarket.Data {
    public enum UpdateSectorType {
        Rename = 1,
        SetAvatar = 2,
    }
}
