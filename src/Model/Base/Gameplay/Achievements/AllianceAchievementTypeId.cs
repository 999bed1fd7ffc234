namespace Assets.Model.Base.Gameplay.Achievements
{
    /// <summary>
    ///     Перечисляет типы групповых достижений
    /// </summary>
    public enum AllianceAchievementTypeId
    {
        /// <summary>
        /// The group achievements take 1 to 11; the statistic counters continue from 12.
        /// </summary>
        BrotherhoodOfSteel = 1, // Сталь и кровь
        Raiders = 2, // Рейдеры
        Overlords = 3, // Повелители
        DogsOfWar = 4, // Псы войны
        Supermutants = 5, // Сверхсолдаты
        TheChosen = 6, // Избранные
        Enclave = 7, // Анклав
        Spartans = 8, // Спартанцы
        BandOfBrothers = 9, // Братство оружия
        KingsRanson = 10, // Кровавые напевы
        Desperados = 11, // Головорезы

        // Статистика
        TroopsTrained = 12, // Обучите Х войск.
        /// <summary>
        /// In the statistic descriptions, X is the target amount the alliance must reach.
        /// </summary>
        RaidLocationsCompleted = 13, // Завершите Х заданий по зачистке локаций.
        ResourcesRobbed = 14, // Награбьте Х ресурсов.
        DailyQuestsCompleted = 15, // Завершите Х заданий.
        TroopsKilled = 16, // Убейте Х войск.
        TowersUpgraded = 17, // Улучшите Х башен.
        WonderOwner = 18, // Будьте чудом света Х дней.

        // Типы
        TypeBegin = 1,
        /// <summary>
        /// TypeBegin and TypeEnd give the inclusive range 1 to 18 covering every type; new types
        /// past WonderOwner need TypeEnd moved to them.
        /// </summary>
        TypeEnd = WonderOwner
    }
}
