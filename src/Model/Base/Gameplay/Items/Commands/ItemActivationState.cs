/*
 * Per-activation record that holds the item type, fixed by the constructor because the setter is
 * private, plus public fields for added resources, a deleted artifact, an added artifact id, added
 * construction workers and a received drawing part.
 */
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Technologies;

namespace Assets.Model.Base.Gameplay.Items.Commands
{
    public class ItemActivationState
    {
        public Resources AddedResources;
        public SceneObject DeletedArtifact;
        public long AddedArtifactId;
        public int AddedConstructionWorkers;
        public DrawingPart RecievedDrawningPart;

        public ItemActivationState(ItemType item)
        {
            Item = item;
        }

        public ItemType Item { get; private set; }
    }
}
