/*
 * Buys one more artifact storage slot: the request carries missingResources, while Edit pays the
 * server-returned realPrice, raises the available and bought slot counters and then opens a locked
 * storage slot if one exists.
 */
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Artifacts.Commands {
	/// <summary>
	/// Command to unlock TemporaryStorage or Arsenal slot.
	/// </summary>
    public class ArtifactsBuyStorageSlotCmd : UserEditCmd<Resources, Resources> {
	    public ArtifactsBuyStorageSlotCmd(Resources missingResources = null, Resources resourcesPrice = null) {
		    EventCategory = EventCategory.Artifacts;
		    Init("BuyStorageSlot", missingResources);
	    }

	    /// <summary>
	    /// UnlockStorageSlotIfPossible opens only the first locked entry at or after the storage
	    /// lower bound and does nothing if there is none, so one purchase opens at most one slot.
	    /// </summary>
	    protected override void Edit(UserEditContext user, Resources expectedPrice, Resources realPrice) {
		    user.Resources.Substract(realPrice);
		    user.ArtifactData.StorageSlotsAvailable++;
		    user.ArtifactData.StorageSlotsBought++;
		    user.ArtifactData.UnlockStorageSlotIfPossible();
	    }
    }
}
