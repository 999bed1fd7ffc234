namespace Assets.Model.Base.Gameplay.Chat.Data
{
    /// <summary>
    /// Описывает тип обновления общественной доски альянса
    /// </summary>
    public enum AllianceWallUpdateTypeId
    {
        /// <summary>
        /// Numbering starts at 1, so 0 is not a valid update type.
        /// </summary>
        Add = 1,
        Edit = 2,
        Delete = 3,
        HelpSent = 4,
    }
}
