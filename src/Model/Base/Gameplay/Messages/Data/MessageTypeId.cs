namespace Assets.Model.Base.Gameplay.Messages.Data
{
    /// <summary>
    /// Описывает типы сообщений
    /// </summary>
    public enum MessageTypeId
    {
        /// <summary>
        /// Личное сообщение юзера
        /// </summary>
        UserMessage = 10,

        #region Military

        /// <summary>
        /// Доклад с поля боя
        /// </summary>
        BattleResult = 20,

        /// <summary>
        /// Прибывание подкрепления
        /// </summary>
        ReinforcmentArrived = 21,

        /// <summary>
        /// Возврат ваших войск в родной сектор
        /// </summary>
        TroopsSentBack = 22,

        #endregion

        /// <summary>
        /// Прибытие припасов
        /// </summary>
        ResourcesArrived = 30,

        /// <summary>
        /// Завершение исследования технологии
        /// </summary>
        TechnologyResearched = 40,

        /// <summary>
        /// Завершение исследования фрагмента чертежа
        /// </summary>
        DrawingPartResearched = 41,

        /// <summary>
        /// Message ids group by topic in tens, so a new message takes a free number in its topic's
        /// block.
        /// </summary>
        DrawingPartArrived = 42,

        #region Clan

        /// <summary>
        /// Приглашение в клан
        /// </summary>
        ClanInvited = 50,
        /// <summary>
        /// The clan replies follow the invite at 50 in order 51 to 53.
        /// </summary>
        ClanAccepted = 51,
        ClanDeclined = 52,
        ClanCancelled = 53,

        #endregion

        #region Alliance

        /// <summary>
        /// Приглашение в альянс
        /// </summary>
        AllianceInvited = 60,
        /// <summary>
        /// The alliance messages take 60 to 69, and the block is full.
        /// </summary>
        AllianceRequestAccepted = 61,
        AllianceRequestDeclined = 62,
        AllianceRemoved = 63,
        AllianceRankChanged = 64,
        AllianceAchievementCompleted = 65,
        AllianceGlobalMessage = 66,
        AllianceMemberAdded = 67,
        AllianceMemberRankChanged = 68,
        AllianceMemberDeleted = 69,

        #endregion

        /// <summary>
        /// Зачищена очередная локация
        /// </summary>
        RaidLocationAdded = 70,

        /// <summary>
        /// Победители в глобал миссии за неделю
        /// </summary>
        WeeklyRatingWinners = 80,

        #region Dipl

        /// <summary>
        /// Отправка предложения об изменении дипломатического статуса
        /// </summary>
        AllianceDiplomaticStateOffered = 90,
        /// <summary>
        /// The diplomacy messages take 90 to 97 in the order of the status change.
        /// </summary>
        AllianceDiplomaticStateChanged = 91,
        AllianceDiplomaticStateCancelled = 92,
        AllianceDiplomaticStateTermination = 93,
        AllianceDiplomaticStateTerminationCancelled = 94,
        AllianceDiplomaticStateTerminationConfirmed = 95,
        AllianceDiplomaticStateTerminated = 96,
        AllianceDiplomaticEventStateTerminated = 97, //одностороннее прекращение перемемирия

        #endregion

        /// <summary>
        /// Ids from 100 upward are single messages; 200 starts the adviser texts.
        /// </summary>
        VipStatusSet = 100,
        GlobalMissionRating = 110,
        ChatBan = 120,
        ElderPlayerReturned = 121,
        AllianceAcceptedHelpMessage = 130,
        VipContinuationSucceded = 131,
        VipContinuationFailed = 132,

        #region NewAdvisers

        /// <summary>
        /// Текстовое сообщение от советника по военным действиям
        /// </summary>
        MilitaryTextMessage = 200,

        /// <summary>
        /// Текстовое сообщение от советника по торговле
        /// </summary>
        TradeTextMessage = 201,

        /// <summary>
        /// Текстовое сообщение от советника по дипломатии
        /// </summary>
        DiplomaticTextMessage = 202,

        /// <summary>
        /// Текстовое сообщение от советника по науке
        /// </summary>
        ScientificTextMessage = 203,

        #endregion
    }
}
