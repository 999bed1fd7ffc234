/*
 * Holds a user's items plus a separate list of active items, with a lookup by type id that is
 * built on first use and merges entries that share an id. AddItem and RemoveItem change the Items
 * list first. They then update the cached lookup in place when they can, or set it to null so the
 * next read rebuilds it. Update copies either list from another instance when it differs, drops
 * the cache only when Items changes, and queues the matching change event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Gameplay.Items.Data;
using Json;

namespace Assets.Model.Base.Gameplay.Items {
    public class UserItemsData : IUpdatable<UserItemsData> {
        [Json.JsonAttribute("s")]
        public List<ItemObject> Items = new List<ItemObject>();
        [Json.JsonAttribute(".a")]
        public List<ItemObject> ActiveItems = new List<ItemObject>();
        /* Cached data */
        [JsonSkip]
        Dictionary<int, ItemObject> _itemsByTypeId;
        public UserItemsData() {
        }
        [JsonSkip]
        Dictionary<int, ItemObject> ItemsByTypeId {
            // A null cache means it is not built. Several methods set it back to null to force a
            // rebuild on the next access.
            get { return _itemsByTypeId ?? (_itemsByTypeId = InitItemsByTypeId()); }
        }
        Dictionary<int, ItemObject> InitItemsByTypeId() {
            // Each group keeps its first entry when it is the only one. With duplicates, the
            // result becomes a Clone of the first entry, and the later counts are added to it. For
            // example, entries of id 5 with counts 2 and 3 give one cached object with Count 5.
            return Items == null ? new Dictionary<int, ItemObject>() : Items.GroupBy((io) => io.Id).ToDictionary((g) => g.Key, (g) => {
                var enumerator = g.GetEnumerator();
                enumerator.MoveNext();
                var result = enumerator.Current;
                var cloneNeeded = false;
                while(enumerator.MoveNext()) {
                    if(!cloneNeeded) {
                        cloneNeeded = true;
                        result = result.Clone();
                    }
                    result.Count += enumerator.Current.Count;
                }
                return result;
            });
        }
        public ItemObject GetItem(int typeId) {
            ItemObject result;
            // Returns null when no item has that id. With duplicates in Items, the returned object
            // is the merged clone rather than a list element.
            ItemsByTypeId.TryGetValue(typeId, out result);
            return result;
        }
        public IEnumerable<ItemObject> GetItems(ItemKindId kindId) {
            // Reads the merged cache, so each type id appears at most once.
            return ItemsByTypeId.Values.Where((io) => io.Type.KindId == kindId);
        }
        public ItemObject AddItem(int typeId, int count = 1) {
            return AddItem(new ItemObject(typeId, count));
        }
        public ItemObject AddItem(ItemObject newItem) {
            if (Items == null)
                Items = new List<ItemObject>();
            // Only the first list entry with this id takes the added count.
            var existingItem = Items.FirstOrDefault((io) => io.Id == newItem.Id);
            if (existingItem == null) {
                Items.Add(newItem);
                // A new item is put in the cache as the same object, so later count changes show
                // in both places.
                if (_itemsByTypeId != null)
                    _itemsByTypeId.Add(newItem.Id, newItem);
                return newItem;
            }
            existingItem.Count += newItem.Count;
            if (_itemsByTypeId == null)
                return existingItem;
            ItemObject cachedExistingItem;
            // The list has the id but the cache does not, so the cache is dropped to be rebuilt.
            if (!_itemsByTypeId.TryGetValue(newItem.Id, out cachedExistingItem)) {
                _itemsByTypeId = null;
                return existingItem;
            }
            // A different cached object is a merged clone, so it needs the same increment. For
            // example, entries 2 and 3 with cache 5: adding 4 makes the first entry 6 and the
            // cached object 9.
            if (existingItem == cachedExistingItem)
                return existingItem;
            cachedExistingItem.Count += newItem.Count;
            return cachedExistingItem;
        }
        public void RemoveItem(ItemObject item) {
            // Math.Max makes an item with zero or negative Count still remove one unit.
            RemoveItem(item.Id, Math.Max(1, item.Count));
        }
        public void RemoveItem(int typeId, int count = 1) {
            if (Items == null)
                return;
            var existingItems = Items.Where((io) => io.Id == typeId).ToList();
            if(!existingItems.Any())
                return;
            ItemObject itemObject = null;
            // This branch takes the whole count from the first entry, even when that count is
            // larger than the entry holds. The entry leaves the list once its Count is at or below
            // zero.
            if (count == 1 || existingItems.Count == 1) {
                itemObject = existingItems.First();
                itemObject.Count -= count;
                if (itemObject.Count <= 0)
                    Items.Remove(itemObject);
            } else {
                // Removes the count across entries in list order. For example, entries 2 and 3
                // with a removal of 4: the first goes to 0 and is removed, and the second drops to
                // 1.
                for(int removed = 0, i = 0; removed < count && i < existingItems.Count; ++i) {
                    var item = existingItems[i];
                    var deltaCount = Math.Min(item.Count, count - removed);
                    removed += deltaCount;
                    item.Count -= deltaCount;
                    if (item.Count == 0)
                        Items.Remove(item);
                }
            }
            
            if (_itemsByTypeId == null)
                return;
            ItemObject cachedItemObject;
            if (!_itemsByTypeId.TryGetValue(typeId, out cachedItemObject)) {
                _itemsByTypeId = null;
                return;
            }
            // itemObject is set only in the single-entry branch. If it is the cached object, its
            // count was already reduced above.
            if(itemObject == cachedItemObject) {
                if(cachedItemObject.Count <= 0)
                    _itemsByTypeId.Remove(typeId);
                return;
            }
            // For example, entries 2 and 3 with cache 5: removing 4 leaves the cached Count at 1.
            cachedItemObject.Count -= count;
            if (cachedItemObject.Count <= 0)
                _itemsByTypeId.Remove(typeId);
        }
        public void Update(UserEditContext user, UserItemsData other) {
            if(UpdatableUtils.IsDifferent(Items, other.Items)) {
                Items = other.Items;
                _itemsByTypeId = null;
                user.Items.ItemsChanged.Enqueue();
            }
            if(UpdatableUtils.IsDifferent(ActiveItems, other.ActiveItems)) {
                ActiveItems = other.ActiveItems;
                user.Items.ActiveItemsChanged.Enqueue();
            }
        }
        public int CalcHash() {
            // The hash covers only Items, not ActiveItems.
            var result = UpdatableUtils.CalcHash(Items, (item) => item.GetHashCode());
            return result;
        }
    }
}
