namespace Assets.Model.Base.Gameplay.EntityEffects.Data
{
    /// <summary>
    /// Описывает тип объекта, оказывающего влияние на другие объекты.
    /// </summary>
    public enum EffectSourceKindId
    {
        /// <summary>
        /// Numbering starts at 1, so 0 is not a valid source.
        /// </summary>
        Building = 1,
        Technology = 2,
        Artifact = 3,
        DailyEvent = 4,
        Item = 5,
        AllianceAchievement = 6,
        SectorSkin = 7,
        WonderBonus = 8,
        HeroItem = 9,
        HeroSkill = 10
    }
}
