/*
 * Construction kinds; Unknown is -1, so default(ConstructionTypeId), which is 0, is Common.
 */
namespace Assets.Model.Base.Gameplay.Troops {
    public enum ConstructionTypeId {
        Unknown = -1,

        Common = 0,

        Biochips = 1
    }
}
