namespace Assets.Model.Base.Gameplay.Alliances.Data
{
    /// <summary>
    /// Описывает порядок построения истории общественного действия
    /// </summary>
    public enum AllianceEventsOrder
    {
        /// <summary>
        /// View is value 0, the default of an unset field, ahead of the two explicit orderings.
        /// </summary>
        View,

        /// <summary>
        /// От нового к старому
        /// </summary>
        Desc,
        
        /// <summary>
        /// От старого к новому
        /// </summary>
        Asc
    }
}
