namespace Assets.Views.Base.Wizard2
{
    /// <summary>
    /// Building is 0 and is the default value.
    /// </summary>
    public enum SceneObjectTypeEnum
    {
        Building = 0,
        Technology = 1
    }
}
