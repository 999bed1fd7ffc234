/*
 * Buys a new building. Each constructor has SceneObjectFactory make the building from a type plus
 * either a slot or a grid position, then wraps it in a "Buy" Input. Validate adds a placement
 * check to the base checks. PreEdit puts the object on the user's sector after the base step, and
 * Undo takes it off again, so the sector change follows the base command's charge and refund.
 */
namespace Assets.Model.Base.Gameplay.Shop.Commands
{
	using Base.Common.Errors;
	using Base.Gameplay.Common;
	using Base.Gameplay.Common.SceneObjects;
	using Base.Gameplay.Common.SceneObjectTypes;

	public class BuyBuildingCmd : BuildingCmd
	{
		public BuyBuildingCmd(SceneObjectType type, int slotId)
		{
			SceneObject sceneObject = SceneObjectFactory.MakeBuyingBuilding(type, slotId);
			Init("Buy", new Input { SceneObject = sceneObject });
		}

		public BuyBuildingCmd(SceneObjectType type, int x, int y)
		{
			SceneObject sceneObject = SceneObjectFactory.MakeBuyingBuilding(type, x, y);
			Init("Buy", new Input { SceneObject = sceneObject });
		}

		/// <summary>
		/// Also passes the missing resources and their price to the base constructor, and marks the
		/// Input as an instant buy when isInstantBuild is true.
		/// </summary>
		public BuyBuildingCmd(SceneObjectType type, int x, int y, bool mirrored, Resources missingResources = null, Resources resourcesPrice = null, bool isInstantBuild = false ) : base ( missingResources, resourcesPrice )
		{
			SceneObject sceneObject = SceneObjectFactory.MakeBuyingBuilding(type, x, y, mirrored);
			Init("Buy", new Input { SceneObject = sceneObject, MissingResources = missingResources, IsInstantBuy = isInstantBuild });
		}

		protected override void Validate(UserReadContext user, Input input)
		{
			base.Validate(user, input);
			if (!user.Sector.CanBePlaced(input.SceneObject))
			{
				throw new ClientLogicException(ErrorCode.Sector_BuildingCannotBePlacedHere, "Buildings can't be placed here!");
			}
		}

		protected override void PreEdit(UserEditContext user, Input input)
		{
			base.PreEdit(user, input);
			user.Sector.PlaceObject(input.SceneObject);
		}

		protected override bool Undo(UserEditContext user, Input input)
		{
			base.Undo(user, input);
			user.Sector.RemoveSceneObject(input.SceneObject);
			return false;
		}
	}
}
