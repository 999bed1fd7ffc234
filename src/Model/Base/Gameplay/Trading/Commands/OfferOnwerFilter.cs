/*
 * Owner filter values for offer searches; default 0 is Undefined, the rest 200–203.
 */
namespace Assets.Model.Base.Gameplay.Trading.Commands {
    public enum OfferOnwerFilter {
        Undefined = 0,
        All = 200,
        Friends = 201,
        Ally = 202,
        AllianceMate = 203
    }
}
