namespace Assets.Model.Base.Gameplay.Messages
{
    /// <summary>
    /// Описывает типы отложенных сообщений
    /// </summary>
    public enum PendingMessageType
    {
        /// <summary>
        /// Результат глобальной миссии (недельного ивента)
        /// </summary>
        GlobalMissionRating = 0,

        /// <summary>
        /// Рейтинг пвп-боев
        /// </summary>
        PvPRating = 1
    }
}
