/*
 * Occupation states, explicitly numbered zero to two so their integers stay fixed.
 */
namespace Assets.Model.Base.Gameplay.Occupation {
    public enum OccupationState
    {
        Starting = 0,
        CollectionDelay = 1,
        Collecting = 2
    }
}
