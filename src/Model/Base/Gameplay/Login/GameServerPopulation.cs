namespace Assets.Model.Base.Gameplay.Login
{
    /// <summary>
    /// Описывает загрузку игрового сервера (количество юзеров, которые заняли данный слот на сервере)
    /// </summary>
    public enum GameServerPopulation
    {
        /// <summary>
        /// The levels order load from low to high, so comparing them numerically compares load.
        /// </summary>
        Low = 0, // 0-25% серверов (от группы)
        Medium = 1, //26-75%
        High = 2, //76-100%
    }
}
