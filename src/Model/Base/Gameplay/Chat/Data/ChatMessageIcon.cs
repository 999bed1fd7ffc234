namespace Assets.Model.Base.Gameplay.Chat.Data
{
    /// <summary>
    /// Перечисление типов иконок в сообщениях супер-чата.
    /// </summary>
    public enum ChatMessageIcon
    {
        /// <summary>
        /// None is 0, meaning the message carries no icon.
        /// </summary>
        None,

        PositiveWonderBonus,

        NegtiveWonderBonus,

        KingAlliance,

        King
    }
}
