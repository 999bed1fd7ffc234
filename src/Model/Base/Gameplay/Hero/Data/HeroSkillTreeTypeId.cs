namespace Assets.Model.Base.Gameplay.Hero.Data
{
    /// <summary>
    /// Тип навыков героя.
    /// </summary>
    public enum HeroSkillTreeTypeId
    {
        /// <summary>
        /// Навыки, накладываемые на самого героя, к примеру энергия(сейчас не используються).
        /// </summary>
        Hero = 0x00,

        /// <summary>
        /// Навыки отряда героя.
        /// </summary>
        HeroSquad = 0x01,

        /// <summary>
        /// Затрагивает навыки сектора героя.
        /// </summary>
        Sector = 0x02
    }
}
