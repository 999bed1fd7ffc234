/*
 * Sends a new artifact layout, and in Edit rebuilds local artifact state from the server's reply:
 * the sent layout replaces the local one, the returned artifact list replaces the dictionary, then
 * construction acceleration is recalculated at the current normalized time.
 */
using System.Collections.Generic;
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Artifacts.Commands {
    /// <summary>
    /// Update artifacts layout and take unused artifacts from temporary storage to arsenal for players.
    /// </summary>
    public class UpdateArtifactsCmd : UserEditCmd<UpdateArtifactsCmd.Input, UpdateArtifactsCmd.Output> {
		public UpdateArtifactsCmd(List<long> newLayout) {
			EventCategory = EventCategory.Artifacts;
			Init("UpdateArtifacts", new Input { Layout = newLayout });
        }

		protected override void Edit(UserEditContext user, Input input, Output output) {
			// UpdateArtifacts clears the dictionary before refilling it and adds by artifact Id,
			// so a returned list with a repeated Id throws on the add.
			user.ArtifactData.UpdateArtifacts(input.Layout, output.Artifacts);
			user.ConstructionData.UpdateAcceleration(user, user.Normalization.Time, false);
		}

		public class Input {
            [Json.Json("i")]
            public List<long> Layout;
		}

        public class Output {
            [Json.Json("a")]
            public List<SceneObject> Artifacts;
		}
	}
}
