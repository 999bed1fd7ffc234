namespace Assets.Model.Base.Gameplay.Alliances.Data
{
    /// <summary>
    /// Тип союза
    /// </summary>
    public enum KnownAllianceType
    {
        /// <summary>
        /// все
        /// </summary>
        None,

        /// <summary>
        /// войны
        /// </summary>
        War,
        
        /// <summary>
        /// враги
        /// </summary>
        Enemy,
        
        /// <summary>
        /// союзники
        /// </summary>
        Ally,
        
        /// <summary>
        /// Пакты о ненападении
        /// </summary>
        NonAggressionPact,
        
        /// <summary>
        /// Объявленые войны
        /// </summary>
        Challenge,
    }
}
