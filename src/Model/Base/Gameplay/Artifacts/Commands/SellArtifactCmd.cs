/*
 * Sells an artifact by id: Edit drops it from the artifact dictionary and from its layout slot,
 * then credits the sell price the server returned and refreshes buying state.
 */
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjects.Info;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Artifacts.Commands {
    public class SellArtifactCmd : UserEditCmd<long, Resources> {
        public SellArtifactCmd(long artifactId) {
            EventCategory = EventCategory.Artifacts;
            Init("SellArtifact", artifactId);
		}

        protected override void Edit(UserEditContext user, long artifactId, Resources sellPrice) {
            // Remove uses First, so an id not in Artifacts throws before any resources are added.
            user.ArtifactData.Remove(artifactId);
            user.Resources.Add(sellPrice);
            user.Buying.Update(true, false, true);
		}
	}
}
