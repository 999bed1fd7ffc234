namespace Assets.Model.Base.Gameplay.Common.SceneObjects.Info
{
    /// <summary>
    ///     Описывает тип хранилища для артефактов юзера
    /// </summary>
    public enum ArtifactStorageId
    {
        /// <summary>
        /// None is -1, so Active keeps value 0.
        /// </summary>
        None = -1,
        Active = 0, // используемые
        TemporaryStorage = 1, // временное хранилище
        Storage = 2, // Хранилище
    }
}
