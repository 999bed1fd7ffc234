/*
 * Resource types use fixed numbers 0 to 6 and 12; Undefined is -1, so default(ResourceTypeId) is
 * Money, not Undefined.
 */
namespace Assets.Model.Base.Gameplay.Common
{
    public enum ResourceTypeId
    {
        Money = 0,
        Uranium = 1,
        Titanite = 2,
        GoldMoney = 3,
        Biochips = 4,
        Artifacts = 5,
        BlackCrystals = 6,
        Silver = 12,

        /// <summary>
        /// No resource type.
        /// </summary>
        Undefined = -1,
    }
}
