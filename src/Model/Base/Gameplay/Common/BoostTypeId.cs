/*
 * Boost type ids with explicit numbers; None is -1, so 0 is a real boost, InstantBuilding.
 */
namespace Assets.Model.Base.Gameplay.Common
{
    public enum BoostTypeId
    {
        None = -1,
        InstantBuilding = 0,
        InstantTechnology = 1,
        InstantTroopsOrder = 2,
        ResourcesTitanite = 3,
        ResourcesUranium = 4,
        ResourcesMoney = 5,
        DailyQuest = 10,
        TroopsMovingBack = 12,
        TroopsMovingForward = 13,
        /// <summary>
        /// InstantBiochips is listed after the moving boosts, but its value 11 lies between
        /// DailyQuest and TroopsMovingBack.
        /// </summary>
        InstantBiochips = 11,
        ResourcesSilver = 17,
        InstantCraftOrder = 19,

        /// <summary>
        /// Other names of the building and technology speed-ups.
        /// </summary>
        Building = InstantBuilding,
        /// <summary>
        /// Each alias has the same number as InstantBuilding or InstantTechnology, so comparing
        /// values treats them as one.
        /// </summary>
        BuildingSpeedup = InstantBuilding,
        AccelerationBoost = InstantBuilding,
        Technology = InstantTechnology,
        ResearchSpeedup = InstantTechnology,
        AccelerationBoostForTechnology = InstantTechnology,
    }
}
