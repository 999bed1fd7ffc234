/*
 * A context that holds an ordered list of child contexts and keeps their enabled state in step
 * with its own. The abstract base declares the change events and their raising helpers, and
 * Collection<T> implements the list. Collection<T> changes the list through Add, AddRange, Remove
 * and Clear, or replaces it in bulk through three methods. Set replaces every item, Set2 updates
 * items in place by position through functions, and Set3 keeps items by equality and appends new
 * ones. After each change the per-index placeholders are refreshed, and the selection plus the
 * bindings waiting on it are updated through the SelectedIndex setter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Dependencies.Utility;
using System.Linq;

namespace Assets.ViewModel.Base.Common.Contextes.Core
{
	public abstract class Collection : Context, IContextCollection 
	{
		public delegate void ItemInsertDelegate(int position, Context insertedItem);
		public delegate void ItemRemoveDelegate(int position);
		public delegate void ItemsClearDelegate();
		public delegate void SelectionChangeDelegate();
		public delegate void ItemsRangeInsertDelegate(int position, IEnumerable<IContext> insertedItems);
		public delegate void ItemsReorderDelegate(int oldPosition, int newPosition);
		public delegate void ItemsChanged();
		
		public event ItemInsertDelegate OnItemInsert;
		public event ItemRemoveDelegate OnItemRemove;
		public event ItemsClearDelegate OnItemsClear;
		public event SelectionChangeDelegate OnSelectionChange;
    	public event ItemsReorderDelegate OnItemsReorder;
    	public event ItemsChanged OnItemsChanged;
    	public event ItemsRangeInsertDelegate OnItemsRangeInsert;
    	public event ItemsRangeInsertDelegate OnItemsRangeInserted;

		public ReadProperty<int> ItemsCount { get; private set; }

    	protected void InvokeOnItemInsert(int position, Context insertedItem)
		{
			// The handler is copied to a local so the null check and the call use the same
			// delegate, even if a subscriber detaches in between.
			var handler = OnItemInsert;
			if (handler != null)
			{
				handler(position, insertedItem);
			}
		}

    	protected void InvokeOnItemRemove(int position)
		{
			var handler = OnItemRemove;
			if (handler != null)
			{
				handler(position);
			}
		}

    	protected void InvokeOnItemsClear()
		{
			var handler = OnItemsClear;
			if (handler != null)
			{
				handler();
			}
		}

		protected void InvokeOnItemsChanged()
		{
			var handler = OnItemsChanged;
			if (handler != null)
			{
				handler();
			}
		}

    	protected void InvokeOnSelectionChange()
		{
			var handler = OnSelectionChange;
			if (handler != null)
			{
				handler();
			}
		}

    	protected void InvokeOnItemsReorder(int from, int to)
    	{
    		var handler = OnItemsReorder;
            if (handler != null)
            	handler(from, to);

    	}

    	protected void InvokeOnItemsRangeInsert(int position, IEnumerable<IContext> insertedItems)
		{
			var handler = OnItemsRangeInsert;
			if (handler != null)
			{
				handler(position, insertedItems);
			}
		}

		public abstract int Count { get; }

		public abstract int SelectedIndex { get; set; }

		public abstract Context GetBaseItem(int index);
		public abstract VariableContext GetItemPlaceholder(int collectionItemIndex);
	}



	public class Collection<T> : Collection, IEnumerable, IDynamicContext, IEnumerable<T> where T : Context
	{
		/// <summary>
		/// Whether items are currently enabled; items added while this is true are enabled as they
		/// go in.
		/// </summary>
		private bool _enabled;
		/// <summary>
		/// Called for items that come in through Add, Set and Set2, including Set2 items updated in
		/// place; AddRange and Set3 do not call it.
		/// </summary>
		private readonly Action<T> _onItemSet;
		/// <summary>
		/// When true, Add on an empty list selects index 0, and Remove and Set2 pull the selection
		/// back into range.
		/// </summary>
		private readonly bool _autoSelect;

		public Collection() : this(false, null)
		{}

		/// <summary>
		/// One placeholder per index that has been asked for, kept pointing at the item at that
		/// index, or at null when the list is shorter; entries are never removed.
		/// </summary>
		private readonly Dictionary<int, VariableContext<Context>> _indexedPlaceholders = new Dictionary<int, VariableContext<Context>>();
		private readonly List<T> _items = new List<T>();
		/// <summary>
		/// Bindings refreshed once, at the next selection change, and then dropped; they have to
		/// register again to hear of later changes.
		/// </summary>
		private readonly List<IBinding> _dependencies = new List<IBinding>();

		public readonly ReadonlyProperty<int> SelectedIndexProperty = new ReadonlyProperty<int>();
		public readonly VariableContext<T> SelectedItem = new VariableContext<T>(null);

		public Collection(bool autoSelect, Action<T> onItemSet = null)
		{
			_onItemSet = onItemSet;
			_autoSelect = autoSelect;
			// Starts with no selection.
			SelectedIndexProperty.Set(-1);
		}
		
		IEnumerator IEnumerable.GetEnumerator()
		{ 
			return GetEnumerator();
		}

		
		#region Implementation of IContextCollection
		public override int SelectedIndex
		{
			get { return SelectedIndexProperty.Value; }
			set
			{
				var index = value;
				// Any index outside the list means no selection; for example, setting 5 on a
				// 3-item list stores -1 and a null SelectedItem.
				if (index < 0 || index >= _items.Count)
				{
					index = -1;
				}

				SelectedIndexProperty.InternalSetValue(index);
				SelectedItem.SetValue(index >= 0 ? _items[index] : null);

				// Don't allow to reenter the loop here.
				// This is important since we're going to potentially update selection state
				// that, in turn, can affect selection state again.
				var dependenciesCopy = new List<IBinding>(_dependencies);
				// The list is emptied before the loop, so a binding that registers again from
				// inside UpdateContext waits for the next change instead of running again now.
				_dependencies.Clear();
				foreach (var dependency in dependenciesCopy)
				{
					try
					{
						dependency.UpdateContext();
					}
					catch (UnityEngine.MissingReferenceException)
					{
						// object has been destroyed
					}
				}

				// Raised last, after SelectedItem and the dependent bindings already hold the new
				// value.
				InvokeOnSelectionChange();
			}
		}
		#endregion


		#region Implementation of IContext
		public override bool Enabled
		{
			get { return _enabled; }
		}
		#endregion

		#region Implementation of IDynamicContext
		/// <summary>
		/// The guard makes repeated calls harmless and keeps items from being enabled twice.
		/// </summary>
		protected sealed override void EnableImpl()
		{
			// enable all items if the collection is enabled
			if (_enabled)
			{
				return;
			}

			_enabled = true;
			foreach (var t in _items)
			{
				t.Enable();
			}
		}

		protected sealed override void DisableImpl()
		{
			// disable all items if the collection is disabled
			if (!_enabled)
			{
				return;
			}

			_enabled = false;
			foreach (var t in _items)
			{
				t.Disable();
			}
		}

		/// <summary>
		/// Null bindings and bindings already registered are ignored.
		/// </summary>
		public void AddBindingDependency(IBinding binding)
		{
			if (binding == null)
			{
				return;
			}
			
			if (_dependencies.Contains(binding))
			{
				return;
			}
			
			_dependencies.Add(binding);
		}
		
		#endregion


		#region Implementation of IContextCollection
		public override int Count
		{
			get { return _items.Count; }
		}

		public override Context GetBaseItem(int index)
		{
			return this[index];
		}

		/// <summary>
		/// Returns null instead of throwing for an index outside the list.
		/// </summary>
		public T this[int index]
		{
			get
			{
				return index < 0 || index >= _items.Count ? null : _items[index];
			}
		}

		/// <summary>
		/// Repeated calls with the same index return the same placeholder, which follows whichever
		/// item later sits at that index. The index must not be negative: an index at or past Count
		/// gives a null placeholder, but a negative one reaches the list indexer.
		/// </summary>
		public override VariableContext GetItemPlaceholder(int collectionItemIndex)
		{
			VariableContext<Context> indexedPlaceholder;
			
			if (_indexedPlaceholders.TryGetValue(collectionItemIndex, out indexedPlaceholder))
			{
				return indexedPlaceholder;
			}
			
			indexedPlaceholder = new VariableContext<Context>(
				collectionItemIndex >= _items.Count 
					? null 
					: _items[collectionItemIndex]);

			_indexedPlaceholders.Add(collectionItemIndex, indexedPlaceholder);

			return indexedPlaceholder;
		}

		public IEnumerator<T> GetEnumerator()
		{ 
			return _items.GetEnumerator();
		}

		public T Find(Predicate<T> pred)
		{
			return _items.Find(pred);
		}

		public int FindIndex(Predicate<T> pred)
		{
			return _items.FindIndex(pred);
		}

		#endregion

		/// <summary>
		/// _onItemSet runs before the item is inserted; Insert then appends it, because the
		/// position passed is Count.
		/// </summary>
		public void Add(T item)
		{
			if (_onItemSet != null)
			{
				_onItemSet(item);
			}
			Insert(_items.Count, item);
		}

		/// <summary>
		/// Unlike Add, this neither calls _onItemSet nor auto-selects.
		/// </summary>
		public void AddRange(IEnumerable<T> items)
		{
			InsertRange(Count, items);
		}

		private void Insert(int position, T item)
		{
			// Any position outside the list means append.
			if (position < 0 || position >= _items.Count)
			{
				position = _items.Count;
			}
			

			if (_enabled)
			{
				item.Enable();
			}

			// The event fires before the list changes, so handlers still see the old Count.
			InvokeOnItemInsert(position, item);
			_items.Insert(position, item);
			UpdatePlaceholders();

			// A Count of 1 here means the list was empty before this insert.
			if (_autoSelect && _items.Count == 1)
			{
				SelectedIndex = 0;
			}

			InvokeOnItemsChanged();
		}

		private void InsertRange(int position, IEnumerable<T> items)
		{
			if (position < 0 || position >= Count)
			{
				position = Count;
			}
			
			// The input is read only once, and an empty input returns before any event is raised.
			var arr = items.ToArray();
			if (arr.Length == 0)
			{
				return;
			}
			
			if (_enabled)
			{
				foreach (var item in arr)
				{
					item.Enable();
				}
			}

			InvokeOnItemsRangeInsert(position, arr);
			_items.InsertRange(position, arr);
			UpdatePlaceholders();

			InvokeOnItemsChanged();
		}

		public void Remove(int index)
		{
			if (index < 0 || index >= _items.Count)
			{
				return;
			}

			if (_enabled)
			{
				_items[index].Disable();
			}

			InvokeOnItemRemove(index);
			_items.RemoveAt(index);
			UpdatePlaceholders();

			// The selection is clamped into the new range. For example, with 3 items and index 2
			// selected, removing index 2 leaves Count 2 and selects min(2, 1) = 1. With no
			// selection, -1 becomes max(0, -1) = 0. Without auto-select the index is left as it
			// was.
			if (_autoSelect && _items.Count > 0)
			{
				SelectedIndex = Math.Max(0, Math.Min(SelectedIndex, _items.Count - 1));
			}

			InvokeOnItemsChanged();
		}

		/// <summary>
		/// Clear resets the selection and placeholders, as Set does.
		/// </summary>
		public void Clear()
		{
			if (_enabled)
			{
				foreach (var currentItem in _items)
				{
					currentItem.Disable();
				}
			}
			// Clear handlers run while the items are still in the list; the selection is reset
			// before the list is emptied.
			InvokeOnItemsClear();
			SelectedIndex = -1;
			_items.Clear();
			UpdatePlaceholders();
			InvokeOnItemsChanged();
		}

		/// <summary>
		/// Costs one SetValue per placeholder ever requested, whatever its index.
		/// </summary>
		private void UpdatePlaceholders()
		{
			foreach (var indexedPlaceholder in _indexedPlaceholders)
			{
				indexedPlaceholder.Value.SetValue(indexedPlaceholder.Key >= _items.Count 
					? null 
					: _items[indexedPlaceholder.Key]);
			}
		}

		/// <summary>
		/// The input is read once into a SmartIEnumerable, which is also returned. The old items
		/// are disabled and cleared, with the selection set to -1 and no auto-select afterwards.
		/// The new items are passed to _onItemSet, enabled if the collection is, appended, and
		/// announced as one range insert at position 0. When the list was empty and stays empty, no
		/// event is raised.
		/// </summary>
		public SmartIEnumerable<T> Set(IEnumerable<T> rawItems)
		{
			var newItems = rawItems.MakeToArray();

			var hadItems = _items.Count;
			if (hadItems > 0)
			{
				if (_enabled)
				{
					foreach (var currentItem in _items)
					{
						currentItem.Disable();
					}
				}
				InvokeOnItemsClear();
				SelectedIndex = -1;
				_items.Clear();
			}
			
			if (!newItems.IsNull)
			{
				if (_onItemSet != null)
				{
					foreach (var item in newItems)
					{
						_onItemSet(item);
					}
				}

				if (newItems.Count != 0)
				{
					if (_enabled)
					{
						foreach (var item in newItems)
						{
							item.Enable();
						}
					}

					_items.AddRange(newItems);
		
					InvokeOnItemsRangeInsert(0, newItems.Array);
				}
			}
			
			if (hadItems > 0 || _items.Count > 0)
			{
				UpdatePlaceholders();
				InvokeOnItemsChanged();
			}

			return newItems;
		}

		/// <summary>
		/// Each function gets the item already at its position, or null past the end, and returns
		/// the item to keep. For example, with 3 items and 5 functions, items 0 to 2 are updated in
		/// place and f(null) builds 2 new items, announced as a range insert at 3. With 5 items and
		/// 2 functions, items 4 and 3 are removed. When the counts match, only the functions and
		/// _onItemSet run, and no event is raised.
		/// </summary>
		public void Set2(IEnumerable<Func<T, T>> items)
		{
			var hadItems = _items.Count;

			if (hadItems == 0 && items == null)
			{
				// nothing to do
				return;
			}
			
			var newItems = items == null ? null : items.ToArray();

			if (newItems == null || newItems.Length == 0)
			{
				if (hadItems == 0)
				{
					// nothing to do
					return;
				}

				// remove all items
				if (_enabled)
				{
					foreach (var currentItem in _items)
					{
						currentItem.Disable();
					}
				}
				InvokeOnItemsClear();
				SelectedIndex = -1;
				_items.Clear();
				UpdatePlaceholders();
				InvokeOnItemsChanged();
				return;
			}

			// update existing items
			var existingUpdateCount = Math.Min(hadItems, newItems.Length);
			for (var i = 0; i < existingUpdateCount; i++)
			{
				var item = _items[i];
				newItems[i](item);
				if (_onItemSet != null)
					_onItemSet(item);
			}
			if (existingUpdateCount < newItems.Length)
			{
				// Each remaining function is called with null and has to create the item it
				// returns.
				var newItemsToAdd = newItems.Skip(existingUpdateCount).Select(f => f(null)).ToArray();
				if (_onItemSet != null)
				{
					foreach (var item in newItemsToAdd)
					{
						_onItemSet(item);
					}
				}
				if (_enabled)
				{
					foreach (var item in newItemsToAdd)
					{
						item.Enable();
					}
				}
				_items.AddRange(newItemsToAdd);
				// The range-insert event is raised with the position the items are appended at.
				InvokeOnItemsRangeInsert(existingUpdateCount, newItemsToAdd);
				UpdatePlaceholders();
				InvokeOnItemsChanged();
			}
			else if (existingUpdateCount < hadItems)
			{
				if (_enabled)
				{
					// Removals are announced from the highest index down while the items are still
					// present; these events fire only when the collection is enabled.
					for (var i = hadItems - 1; i >= existingUpdateCount; i--)
					{
						_items[i].Disable();
						InvokeOnItemRemove(i);
					}
				}
				_items.RemoveRange(existingUpdateCount, hadItems - existingUpdateCount);
				UpdatePlaceholders();
				// When the selection falls past the end, auto-select moves it to the last item,
				// and otherwise clears it.
				if (SelectedIndex >= _items.Count)
				{
					SelectedIndex = _autoSelect ? _items.Count - 1 : -1;
				}
				InvokeOnItemsChanged();
			}
		}

		/// <summary>
		/// On a non-empty, enabled collection, items missing from newItems are disabled and
		/// removed, and items not yet present are enabled and appended. Kept items stay in their
		/// old order rather than the order of newItems. For example, [A, B, C] with new [C, D, A]
		/// becomes [A, C, D]. In both branches the selection ends at -1 or is never set.
		/// </summary>
		public void Set3(List<T> newItems)
		{
			var hadItems = _items.Count;
			if (hadItems > 0)
			{
				if (_enabled)
				{
					var unusedItems = FindUnusedItems(newItems);

					DisableAndRemoveUnusedItems(unusedItems);
					EnableAndAddNewItems(newItems);
				}
				SelectedIndex = -1;
			}
			else
			{
				_items.AddRange(newItems);
				// On an empty list the items are enabled here only if the collection itself is
				// enabled.
				if (_enabled)
					for (int i = 0, iMax = newItems.Count; i < iMax; i++)
						newItems[i].Enable();
				// A single range insert at 0 covers the whole new list.
				InvokeOnItemsRangeInsert(0, newItems.Cast<IContext>());
			}

			if (hadItems > 0 || _items.Count > 0)
			{
				UpdatePlaceholders();
				InvokeOnItemsChanged();
			}
		}

		/// <summary>
		/// Membership is tested with List.IndexOf, so items match by Equals, and each check scans
		/// newItems in full.
		/// </summary>
		private List<T> FindUnusedItems(List<T> newItems)
		{
			var unusedItems = new List<T>();
			for (int i = 0, iMax = _items.Count; i < iMax; i++)
			{
				var item = _items[i];
				if (newItems.IndexOf(item) == -1)
				{
					unusedItems.Add(item);
				}
			}
			return unusedItems;
		}

		private void DisableAndRemoveUnusedItems(List<T> unusedItems)
		{
			for (int i = 0, iMax = unusedItems.Count; i < iMax; i++)
			{
				var item = unusedItems[i];
				// The index is looked up again for each item, because earlier removals shift later
				// positions.
				var j = _items.IndexOf(item);
				item.Disable();
				if (j != -1)
				{
					_items.RemoveAt(j);
					// Unlike Remove, the event fires after the item has left the list, carrying
					// the index it had.
					InvokeOnItemRemove(j);
				}
			}
		}

		private void EnableAndAddNewItems(List<T> newItems)
		{
			for (int i = 0, iMax = newItems.Count; i < iMax; i++)
			{
				var item = newItems[i];
				// Items already in the list are kept as they are and are not enabled again.
				if (_items.IndexOf(item) != -1)
				{
					continue;
				}
				item.Enable();
				_items.Add(item);
				// The event carries the position where the item is appended in _items.
				InvokeOnItemInsert(_items.Count - 1, item);
			}
		}
	}
}
