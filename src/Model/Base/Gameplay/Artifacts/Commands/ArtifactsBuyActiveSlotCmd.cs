/*
 * Buys an active artifact slot: the constructor packs the slot index and the expected price into
 * the request, and Edit applies the purchase to local user state by paying that price, writing 0
 * into the slot's layout entry, counting the purchase and queueing a layout-changed notice.
 */
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Artifacts.Commands {
	
    public class ArtifactsBuyActiveSlotCmd : UserEditCmd<ArtifactsBuyActiveSlotCmd.Input, Void> {
	    public ArtifactsBuyActiveSlotCmd(int slotIndex, Resources missingResources = null, Resources resourcesPrice = null) {
		    EventCategory = EventCategory.Artifacts;
		    Init("BuyActiveSlot", new Input {
				SlotIndex = slotIndex,
				ExpectedPrice = resourcesPrice});
	    }

	    /// <summary>
	    /// The layout entry and the counter change before LayoutChanged is queued, so listeners see
	    /// the bought slot.
	    /// </summary>
	    protected override void Edit(UserEditContext user, Input input, Void output) {
		    user.Resources.Substract(input.ExpectedPrice);
			user.ArtifactData.ArtifactsLayout[input.SlotIndex] = 0;
			user.ArtifactData.ActiveSlotsBought++;
			user.ArtifactData.LayoutChanged.Enqueue();
	    }

	    public class Input {
		    [Json.Json("i")]
		    public int SlotIndex;

		    [Json.Json("p")]
		    public Resources ExpectedPrice;
	    }
    }
}
