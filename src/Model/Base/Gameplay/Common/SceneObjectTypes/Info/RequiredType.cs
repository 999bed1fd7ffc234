namespace Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info
{
    /// <summary>
    /// Тип запрашиваемого параметра для открытия доступа к модификации
    /// </summary>
    public enum RequiredType
    {
        /// <summary>
        /// Тип параметра - здание
        /// </summary>
        SceneObject = 1,

        /// <summary>
        /// Тип параметра - достижение
        /// </summary>
        Achievement = 2
    }
}
