namespace Assets.Model.Base.Gameplay.Alliances.Data
{
    /// <summary>
    /// Описывает тип сообщений на общественной доске
    /// </summary>
    public enum WallMessageTypeId
    {
        /// <summary>
        /// Unknown is 0, so an unset or unrecognised type reads as Unknown.
        /// </summary>
        Unknown = 0,
        Other = 1,
        GlobalEvent = 2,
        ResourceRequest = 3,
        DrawingRequest = 4,
        TroopsReview = 5,

        /// <summary>
        /// без обзоров
        /// </summary>
        TroopsRequestCustom = 6,

        /// <summary>
        /// с автоматическим запросом обзоров
        /// </summary>
        TroopsRequestLiberationAuto = 7,

        /// <summary>
        /// с автоматическим запросом обзоров
        /// </summary>
        TroopsRequestReinforcementAuto = 8,
    }
}
