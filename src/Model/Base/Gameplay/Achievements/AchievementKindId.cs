/*
 * Six achievement kinds with fixed values 0 to 5, one per member.
 */
namespace Assets.Model.Base.Gameplay.Achievements
{
    /// <summary>
    /// Описывает типы достижения
    /// </summary>
    public enum AchievementKindId
    {
        Battle = 0,
        Military = 1,
        Peaceful = 2,
        Building = 3,
        Gathering = 4,
        Resource = 5
    }
}
