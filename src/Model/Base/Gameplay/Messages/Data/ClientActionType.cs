namespace Assets.Model.Base.Gameplay.Messages.Data
{
    /// <summary>
    /// Описывает типы событий, которые могут запускаться нажатием кнопки в сообщении
    /// </summary>
    public enum ClientActionType
    {
        /// <summary>
        /// Открывает заданное здание (например, текстовое сообщение - открыть университет)
        /// </summary>
        OpenBuilding = 0,

        /// <summary>
        /// Открывает окно квестов
        /// </summary>
        OpenQuest = 1,

        /// <summary>
        /// Открывает заданный сайт
        /// </summary>
        OpenUrl = 2, 

        /// <summary>
        /// Открывает окно со списков методом оплаты
        /// </summary>
        OpenBank = 3,

        /// <summary>
        /// Открывает окно бонуса
        /// </summary>
        OpenGift = 4,

        /// <summary>
        /// Открывает стоку войск
        /// </summary>
        OpenUnitShop = 5,

        /// <summary>
        /// Открывает магазин зданий
        /// </summary>
        OpenBuildingShop = 6,

        /// <summary>
        /// Открывает глобальную карту
        /// </summary>
        OpenMap = 7,

        /// <summary>
        /// Открывает экран технологий
        /// </summary>
        OpenTechnologyTree = 8,

        /// <summary>
        /// Открывает карту эмиттеров.
        /// </summary>
        OpenEmmittersMap = 9,

        /// <summary>
        /// Открывает форму ведения собственной  глобальной мисии.
        /// </summary>
        OpenGlobalMissionForm = 101,

        /// <summary>
        /// Открывает форму альянса.
        /// </summary>
        OpenAllianceForm = 102,

        /// <summary>
        /// Открывает форму профиля сектора.
        /// </summary>
        OpenSector = 103,

        /// <summary>
        /// [MOBILE] Открывает окно зданий.
        /// </summary>
        MobileOpenBuilding = 10000,

        /// <summary>
        /// [MOBILE] Открывает окно ресурсов.
        /// </summary>
        MobileOpenBank = 10001,

        /// <summary>
        /// [MOBILE] Открывает окно черного рынка.
        /// </summary>
        MobileOpenBlackMarket = 10002,

        /// <summary>
        /// [MOBILE] Открывает окно LE.
        /// </summary>
        MobileOpenMap = 10003,

        /// <summary>
        /// [MOBILE] Открывает окно Бункера.
        /// </summary>
        MobileOpenMapTowers = 10004,

        /// <summary>
        /// [MOBILE] Открывает окно ивентов.
        /// </summary>
        MobileOpenTournament = 10005,

        /// <summary>
        /// [MOBILE] Открывает окно Общий ТОП.
        /// </summary>
        MobileOpenRating = 10006,

        /// <summary>
        /// [MOBILE] Открывает окно информации Альянса.
        /// </summary>
        MobileOpenAlliance = 10007,

        /// <summary>
        /// [MOBILE] Открывает окно с информацией о юзере.
        /// </summary>
        MobileOpenProfile = 10008,

        /// <summary>
        /// [MOBILE] Открывает окно Обращение от пиратов.
        /// </summary>
        MobileOpenQuest = 10009,

        /// <summary>
        /// [MOBILE] Открывает окно Мои припасы.
        /// </summary>
        MobileOpenMyItems = 10010
    }
}
