/*
 * Defensive building kinds numbered 0 to 10, and building groups where NoGroup is -1 and Hidden
 * stands apart at 100.
 */
namespace Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info
{
    public enum DefensiveKind
    {
        Wall = 0,
        Gate = 1,
        Tower = 2,
        Road = 3,
        DefenseObjects = 4,
        Flag = 5,
        Robot = 6,
        Holidays = 7,
        Military = 8,
        Decor = 9,
        Gravitation = 10
    }

    /// <summary>
    ///     Описывает группу зданий
    /// </summary>
    public enum BuildingGroupId
    {
        /// <summary>
        /// A building outside every group.
        /// </summary>
        NoGroup = -1,
        Administrative = 0,
        Military = 1,
        Defensive = 2,
        Resource = 3,
        /// <summary>
        /// The four decor groups, 4 to 7, differ by placement: sector, walls, both, or land.
        /// </summary>
        DecorForSector = 4,
        DecorForWalls = 5,
        DecorForSectorAndWalls = 6,
        DecorForLand = 7,

        BlackMarket = 8,

        Hidden = 100
    }
}
