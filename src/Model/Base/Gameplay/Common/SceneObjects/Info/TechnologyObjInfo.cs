namespace Assets.Model.Base.Gameplay.Common.SceneObjects.Info
{
    /// <summary>Технология.</summary>
    public class TechnologyObjInfo
    {

    }
}
