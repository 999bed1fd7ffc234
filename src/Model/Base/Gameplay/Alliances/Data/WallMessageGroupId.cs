namespace Assets.Model.Base.Gameplay.Alliances.Data
{
    /// <summary>
    ///     Описывает группу сообщения на общественной доске
    /// </summary>
    public enum WallMessageGroupId
    {
        /// <summary>
        /// None is 0, the default before a message is assigned a group.
        /// </summary>
        None = 0,
        GlobalEvents = 1,
        Resources = 2,
        Troops = 3,
        Drawings = 4,
        Other = 5
    }
}
