/*
 * Collects the finished craft order. Validate checks that an order exists, that its finish time
 * has passed, that its recipe is known and that the inventory can take the resulting item. Edit
 * adds the item and experience from the Output and then removes the order.
 */
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Hero.Commands
{
	public class TakeCraftedItemCmd : UserEditCmd< TakeCraftedItemCmd.Output >
	{
		public class Output
		{
			[Json.Json( "i" )]
			public HeroItemObject HeroItemObject;
			[Json.Json( "x" )]
			public int Experience;
		}
		
		public TakeCraftedItemCmd()
		{
			EventCategory = EventCategory.Hero;
			Init( "HeroManager.TakeCraftedItem" );
		}

		protected override void Validate( UserReadContext user )
		{
			if( !user.Hero.CraftExists )
				throw new ClientLogicException( ErrorCode.Hero_Craft_CraftOrderNotFound, "There are no finished craft orders" );

			// A finish time equal to the current server time already counts as finished.
			if( user.Hero.CurrentCraftOrder.ConstructionFinishTime.GetValueOrDefault() > AppModel.ServerTime.UtcNow )
				throw new ClientLogicException( ErrorCode.Hero_Craft_NotFinished, "Craft process is not finished" );

			var recipe = StaticData.Current.HeroData.GetRecipe( user.Hero.CurrentCraftOrder.RecipeId );
			if( recipe == null )
				throw new ClientLogicException( ErrorCode.Hero_Craft_UnknownRecipe, "Unknown recipe" );

			var newItemId = recipe.ApplicableToItemId;
			// The inventory check uses the recipe's ApplicableToItemId, not the item that arrives
			// in the Output.
			user.Hero.ValidateInventorySize( newItemId );
		}

		protected override void Edit( UserEditContext user, Output output )
		{
			// incrementSortingId: false keeps the sorting id the Output's item already carries.
			user.Hero.AddInventoryItem( output.HeroItemObject, incrementSortingId: false );
			// Experience goes through ChangeExperience with the user's EntityEffects.
			user.Hero.ChangeExperience( output.Experience, user.EntityEffects );

			// The order is removed only after the item and experience have been added.
			user.Hero.RemoveCraftOrder();
		}
	}
}
