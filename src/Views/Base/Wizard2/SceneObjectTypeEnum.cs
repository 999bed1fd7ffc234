namespace Assets.Views.Base.Wizard2
{
    /// <summary>
    /// SceneObject (a building) is 0 and is the default value.
    /// </summary>
    public enum SceneObjectTypeEnum
    {
        SceneObject = 0,
        Technology = 1
    }
}
