/*
 * Holds item types read from JSON and looks them up by id through a dictionary that Cache fills,
 * so Cache must run before GetItemType.
 */
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Items.Data;
using Json;

namespace Assets.Model.Base.Gameplay.Static.Data {
	public class StaticItemsData
	{
		[Json.Json("i")]
		public List<ItemType> Items;

		private Dictionary<int, ItemType> _itemTypeById;

		public ItemType GetItemType( int itemId )
		{
            // An unknown id yields the default value instead of throwing.
            _itemTypeById.TryGetValue(itemId, out ItemType result);
			return result;
		}

		public void Cache()
		{
			_itemTypeById = new Dictionary<int, ItemType>();
			foreach (var item in Items)
			{
				// Assigning by indexer lets a duplicate id overwrite the earlier entry rather than
				// throw.
				_itemTypeById[item.Id] = item;
			}
		}
	}
}
