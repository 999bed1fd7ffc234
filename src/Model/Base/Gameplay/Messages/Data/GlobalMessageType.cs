namespace Assets.Model.Base.Gameplay.Messages.Data
{
    /// <summary>
    /// Тип сообщения для показа в ленте новостей
    /// </summary>
    public enum GlobalMessageType
    {
        /// <summary>
        /// UrgentMessage is 0, the default of an unset type.
        /// </summary>
        UrgentMessage = 0,
        News = 1,
    }
}
