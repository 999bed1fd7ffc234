namespace Assets.Model.Base.Gameplay.Login
{
    /// <summary>
    /// Описывает типы запроса для мобильной платформы
    /// </summary>
    public enum MobileLoginType
    {
        /// <summary>
        /// Логинимся как неопознанный
        /// </summary>
        None = 0,

        /// <summary>
        /// Логинимся как гость (на iOS - Game Center или udid)
        /// </summary>
        Guest = 1,

        /// <summary>
        /// Логинимся как фейсбуковский юзер
        /// </summary>
        Facebook = 2
    }
}
