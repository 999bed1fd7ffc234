namespace Assets.Model.Base.Gameplay.Alliances
{
    /// <summary>
    /// Характеризует смену альянсов юзером
    /// </summary>
    public enum AllianceChangingKind
    {
        /// <summary>
        /// Implicit values 0, 1 and 2 follow declaration order, so reordering changes what stored
        /// numbers mean.
        /// </summary>
        EnterAlliance, // вход юзера в альянс
        LeaveAlliance, // выход юзера из альянса
        EnterToAnotherAlliance, // переход юзера из одного альянса в другой
    }
}
