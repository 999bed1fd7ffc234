/*
 * Repairs a list of hero items and charges for the repair. Validate resolves each id to an item,
 * adds up and rounds the repair price, and requires enough resources unless MissingResources is
 * given. It keeps the items it resolved in _itemsToRepair, so Edit depends on Validate having run
 * on the same instance. Edit subtracts the Resources passed to it, repairs each kept item and
 * signals changes to both the inventory and the equipment.
 */
using System.Collections.Generic;
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Network.GameServer;
using JetBrains.Annotations;
using Json;

namespace Assets.Model.Base.Gameplay.Hero.Commands
{
	public class RepairItemsCmd : UserEditCmd< RepairItemsCmd.Input, Resources >
	{
		public class Input
		{
			[Json.Json( "i" )]
			public List<long> ItemObjIds;
			[Json.Json( "r" )]
			[CanBeNull]
			public Resources MissingResources;
			[Json.Json( "e" )]
			public bool FromEquipment;
		}

		/// <summary>
		/// Without fromEquipment the items are taken as the hero's equipped ones, as the repair of
		/// the whole equipment sends them.
		/// </summary>
		public RepairItemsCmd( List< long > itemIds, [CanBeNull] Resources missingResources, bool fromEquipment = true )
		{
			EventCategory = EventCategory.Hero;
			Init( "HeroManager.RepairItems", new Input { ItemObjIds = itemIds, MissingResources = missingResources, FromEquipment = fromEquipment } );
		}

		/// <summary>
		/// Filled by Validate, read by Edit.
		/// </summary>
		List<HeroItemObject> _itemsToRepair;

		protected override void Validate( UserReadContext user, Input input )
		{ 
			var price = new Resources();
			_itemsToRepair = new List< HeroItemObject >();
			// Duplicate ids add the same item's price twice and add the item twice to the repair
			// list.
			foreach( var itemId in input.ItemObjIds )
			{
				var itemToRepair = user.Hero.GetItemForRepairing( itemId );
				_itemsToRepair.Add( itemToRepair );
				price.Add( itemToRepair.GetRepairPrice() );
			}

			// Rounding comes after summing, so it applies to the total and not to each item.
			price.Round();

			// A non-null MissingResources skips the check, so a user short of resources can still
			// send the command.
			if( input.MissingResources == null && !user.Resources.IsEnough( price ) )
				throw new ClientLogicException( ErrorCode.Generic_NotEnoughResources, "Not enough resources to repair items" );
		}

		protected override void Edit( UserEditContext user, Input input, Resources output )
		{
			// The amount charged is the Resources passed to Edit, not the price computed in
			// Validate.
			user.Resources.Substract( output );
			foreach( var item in _itemsToRepair )
				item.Repair();

			user.Hero.InventoryChanged.Enqueue();
			// Both events are enqueued whatever FromEquipment is.
			user.Hero.EquipmentChanged.Enqueue();
		}
	}
}
