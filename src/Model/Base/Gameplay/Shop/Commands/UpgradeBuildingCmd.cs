/*
 * Sends a building upgrade as a "Buy" command whose BuyCmd input holds the object, the missing
 * resources and the instant-buy flag; the price goes only to the BuildingCmd base, not into the
 * input.
 */
using Assets.Model.Base.Common;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Network.GameServer;
using Json;


namespace Assets.Model.Base.Gameplay.Shop.Commands
{
	public class UpgradeBuildingCmd : BuildingCmd
	{
		public UpgradeBuildingCmd(SceneObject sceneObjectRef, Resources missingResources = null, Resources resourcesPrice = null, bool isInstantBuy = false)
			: base(missingResources, resourcesPrice)
		{
			Init("Buy", new BuyCmd.Input
			{
				SceneObject = sceneObjectRef,
				MissingResources = missingResources,
				IsInstantBuy = isInstantBuy
			});
		}
	}
}
