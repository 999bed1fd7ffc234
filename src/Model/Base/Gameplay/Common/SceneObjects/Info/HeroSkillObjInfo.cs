/*
 * An empty class, so a hero skill object carries no state of its own.
 */
namespace Assets.Model.Base.Gameplay.Common.SceneObjects.Info
{
    public class HeroSkillObjInfo
    {
    }
}
