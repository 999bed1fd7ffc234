namespace Assets.Model.Base.Gameplay.Alliances.Data
{
    /// <summary>
    /// Описывает уровень участия юзера в альянсе
    /// </summary>
    public enum AllianceMemberStateId
    {
        /// <summary>
        /// None is 0, the default of an unset field; the global participation kinds start at 10,
        /// apart from the sector ones.
        /// </summary>
        None = 0,
        Attack = 1,
        Defense = 2,
        Resource = 3,
        Scientific = 4,
        GlobalAttack = 10,
        GlobalDefense = 11,
    }
}
