/*
 * Offer ordering modes; the default value 0 is None and ByDistance is 1.
 */
namespace Assets.Model.Base.Gameplay.Trading.Commands {
    public enum OfferOrderMode {
        None,
        ByDistance
    }
}
