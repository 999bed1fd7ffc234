/*
 * Equips an inventory item into a hero equipment slot, swaps it with the item already there, or
 * only unequips when no item id is given. Validate rejects bad slots, missing or unsuitable items,
 * and an unequip on an empty slot. Edit first moves any item in the slot back to the inventory
 * under the sorting id it receives, then moves the chosen inventory item into the slot, pushing
 * one notification for the result.
 */
using System.Linq;
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Hero.Commands
{
    public class ChangeEquipmentItemCmd : UserEditCmd<ChangeEquipmentItemCmd.Input, int>
    {
        public class Input
        {
            [Json.Json( "s" )] public int SlotId;
            /// <summary>
            /// Null means unequip: the slot's current item goes back to the inventory and nothing
            /// replaces it.
            /// </summary>
            [Json.Json( "i" )] public long? ItemObjectId;
        }
        
        public ChangeEquipmentItemCmd( int slotId, long? itemObjectId )
        {
            EventCategory = EventCategory.Hero;
            Init( "HeroManager.ChangeEquipmentItem", new Input { SlotId = slotId, ItemObjectId = itemObjectId } );
        }

        protected override void Validate( UserReadContext user, Input input )
        {
            // Slot ids are indices into EquipmentSlots, valid from 0 to Count - 1.
            if( input.SlotId < 0 || input.SlotId >= user.Hero.Equipment.EquipmentSlots.Count )
                throw new ClientLogicException( ErrorCode.Hero_Equipment_SlotIndexIsOutOfRange, "Slot index is out of range" );

            var slot = user.Hero.Equipment.EquipmentSlots[input.SlotId];
            if( !slot.IsActive )
                throw new ClientLogicException( ErrorCode.Hero_Equipment_SlotIsDisabled, "Slot is not active" );

            if( input.ItemObjectId != null )
            {
                var item = user.Hero.HeroItems.FirstOrDefault( i => i.Id == input.ItemObjectId );
                if( item == null )
                    throw new ClientLogicException( ErrorCode.Hero_Inventory_ItemNotFound, "Item wasn't found at inventory" );
                // The item must match the slot's kind, have durability above zero and not need a
                // higher hero level than the hero has.
                if( item.Type.KindId != slot.SupportedItemKind )
                    throw new ClientLogicException( ErrorCode.Hero_Equipment_InvalidKindIdForSlot, "Item has wrong kind for this slot" );
                if( item.Durability <= 0 )
                    throw new ClientLogicException( ErrorCode.Hero_Equipment_DurabilityIsZero, "Item is broken, cannot be equipped" );
                if( item.Type.RequiredHeroLevel > user.Hero.Level )
                    throw new ClientLogicException( ErrorCode.Hero_Equipment_LevelIsLow, "Hero level is too low to equip item" );
            }
            else if( slot.Item == null )
                throw new ClientLogicException( ErrorCode.Hero_EquipmentInventory_ItemNotFound, "Both current item in slot and inventory item are null" );
        }

        protected override void Edit( UserEditContext user, Input input, int sortingId )
        {
            var slot = user.Hero.Equipment.EquipmentSlots[input.SlotId];
            // Re-checks the slot and returns without change instead of throwing.
            if( slot == null || !slot.IsActive )
                return;

            // Emptying the slot comes before equipping, so on a swap the old item is already in
            // the inventory when the new one is placed.
            if( slot.Item != null )
            {
                var equippedItem = slot.Item;
                user.Hero.RemoveEquipmentItem( input.SlotId );
                // The old item takes the sortingId passed to Edit, and incrementSortingId: false
                // keeps AddInventoryItem from assigning another.
                equippedItem.SortingId = sortingId;
                user.Hero.AddInventoryItem( equippedItem, incrementSortingId: false );

                // The unequip notification is pushed only for a plain unequip; on a swap the equip
                // notification below is pushed instead.
                if( input.ItemObjectId == null )
                    AppModel.Notifications.Push( "notification-hero-itemUnequipped", NotificationGroupId.None );
            }

            if( input.ItemObjectId != null )
            {
                var inventoryItem = user.Hero.HeroItems.FirstOrDefault( i => i.Id == input.ItemObjectId );
                if( inventoryItem != null )
                {
                    // The item is removed from the inventory before it is added to the slot. If it
                    // is not in the inventory, the slot stays empty after the old item was moved
                    // out.
                    user.Hero.RemoveInventoryItem( inventoryItem );
                    user.Hero.AddEquipmentItem( input.SlotId, inventoryItem );

                    AppModel.Notifications.Push( "notification-hero-itemEquipped", NotificationGroupId.None );
                }
            }
        }
    }
}
