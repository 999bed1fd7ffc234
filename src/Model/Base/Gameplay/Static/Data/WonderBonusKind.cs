/*
 * Wonder bonus kinds, Positive zero and Negative one, Positive being the default.
 */
namespace Assets.Model.Base.Gameplay.Static.Data {
    public enum WonderBonusKind {
        Positive = 0,
        Negative = 1,
    }
}
