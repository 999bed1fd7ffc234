/*
 * Caravan capacity boost types BoostValue1 to BoostValue3, each named after its value.
 */
namespace Assets.Model.Base.Gameplay.Static.Data {
    public enum CaravansCapacityBoostTypeId {
        BoostValue1 = 1,
        BoostValue2 = 2,
        BoostValue3 = 3,
    }
}
