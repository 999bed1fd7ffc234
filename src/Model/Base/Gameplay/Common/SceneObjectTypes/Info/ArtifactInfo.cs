/*
 * Artifact kinds and rareness levels, each numbered from 0 with no gaps.
 */
namespace Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info
{
    public enum ArtifactKindId
    {
        Defensive = 0,

        Attacking = 1,

        Industrial = 2
    }

    public enum ArtifactRareness
    {
        Regular = 0,
        Rare = 1,
        Unique = 2,
        Set = 3
    }
}
