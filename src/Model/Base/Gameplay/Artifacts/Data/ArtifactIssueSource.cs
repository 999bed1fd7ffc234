namespace Assets.Model.Base.Gameplay.Artifacts.Data
{
    /// <summary>
    /// Implicit values 0 to 3 follow declaration order, so new sources go at the end.
    /// </summary>
    public enum ArtifactIssueSource
    {
        Battle, //полученный в бою
        EarnedPoints, //выиграшный за набранные баллы в кабинете артефактов
        Location, //выиграшный в локации
        AllianceAchievement //полученный за груповое достижение
    }
}
