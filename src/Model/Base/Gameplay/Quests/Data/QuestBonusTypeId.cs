/*
 * Numbered zero to seven without gaps: four resource kinds first, then experience, skill points,
 * worker and VIP points.
 */
namespace Assets.Model.Base.Gameplay.Quests.Data {
    /// <summary>
    /// Типы бонусов для квестов
    /// </summary>
    public enum QuestBonusTypeId {
        ResourcesUranium = 0,
        ResourcesTitanium = 1,
        ResourcesMoney = 2,
        ResourcesGoldMoney = 3,
        Experience = 4,
        SkillPoints = 5,
        Worker = 6,
        VipPoints = 7,

    }

}
