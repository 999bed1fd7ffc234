namespace Assets.Model.Base.Gameplay.Chat.Data
{
    public enum AdministrativeChatMessageType
    {
        //Альянсы
        EnemyRequestAccepted = 1,
        /// <summary>
        /// Values are grouped by topic in blocks of ten: alliances from 1, towers from 10,
        /// achievements at 20, rating at 30.
        /// </summary>
        WarRequestAccepted = 2,
        WarRequestDeclined = 3,
        WarCanceled = 4,

        //Башни
        TowerOccuppied = 10,
        TowerUpgraded = 11,

        //Достижения
        AllianceAchivementReceived = 20,

        //Рейтинг
        WeeklyRatingUpdated = 30,

        //Обновление местности 
        ResourceMinesAdded = 31,
        /// <summary>
        /// After 30 numbering runs on one by one up to 35, so a new topic takes the next free
        /// number.
        /// </summary>
        ArtifactMinesAdded = 32,

        // Сообщения юзеров
        UserMessage = 33,

        // Обновление карты
        TowersAdded = 34,

        // Предупреждения юзару
        ChatBan = 35,

        // Вы нарушили правила чата. Прокричите...
        BannedUserAnswer = 100,

        //Cтатическое сообшение
        DynamicText = 101
    }
}
