/*
 * Three diplomatic statuses, with None at 0 as the enum's default.
 */
namespace Assets.Model.Base.Gameplay.Alliances.Data
{
    public enum DiplomaticStatusTypeId
    {
        None = 0,
        Enemy = 1,
        Ally = 2,
    }
}
