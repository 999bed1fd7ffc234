namespace Assets.Model.Base.Gameplay.Alliances.Data
{
    /// <summary>
    /// Описывает фильтр поиска альянсов
    /// </summary>
    public enum AllianceSearchItemFilter
    {
        /// <summary>
        /// Numbering starts at 1, so 0 is not a valid filter.
        /// </summary>
        Academies = 1,
        Alliances = 2,
    }
}
