namespace Assets.Model.Base.Gameplay
{
    /// <summary>
    /// Описывает платформу, для которой создается данная версия игры
    /// </summary>
    public enum PlatformId
    {
        // Платформа не определена
        Unknown = 0,

        // Веб версия игры
        Web = 1,

        // Мобильная версия игры для iOS
        iOS = 2,

        // Мобильная версия игры для Android
        Android = 3,

        // Мобильная версия игры для Amazon
        Amazon = 4
    }
}
