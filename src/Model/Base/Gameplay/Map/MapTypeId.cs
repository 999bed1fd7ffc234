namespace Assets.Model.Base.Gameplay.Map
{
    /// <summary>
    /// Описывает типы глобальной карты
    /// </summary>
    public enum MapTypeId
    {
        /// <summary>
        /// Numbering starts at 1, so 0 is not a valid map type.
        /// </summary>
        Map = 1,
        TowersMap = 2,
    }
}
