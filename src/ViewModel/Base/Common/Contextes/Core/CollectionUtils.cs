/*
 * Extension methods that turn counts, raw values or factory functions into items for a
 * Collection<T>. Each method builds an enumerable of items and passes it to Collection<T>.Set or
 * Set2. A null values argument is forwarded as null instead of being replaced with an empty
 * sequence. The value-based overloads create items with ContextUtils factories, either alone or
 * together with a UserReadContext.
 */
using System;
using Assets.Dependencies.Utility;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.ViewModel.Base.Common.Contextes.Core;
using System.Collections.Generic;
using System.Linq;

namespace Assets.ViewModel.Base.Common.Contextes.Core
{
	public static class CollectionUtils
	{
		public static void SetFake<T> (this Collection<T> collection, int count) where T : Context, IFakeableContext, new()
		{
			collection.Set(count, ContextUtils.MakeFake<T>);
			// The guarded call serves the same AOT purpose noted in Set<T, TV> below.
			if (AotFixes.False)
			{
				ContextUtils.MakeFake<T>();
			}
		}

	    public static void Add<T, TV>(this Collection<T> collection, TV value) where T : Context, ISettableContext<TV>, new()
	    {
	        collection.Add(ContextUtils.Make<T, TV>(value));
	    }

		public static void SetByIndex<T>(this Collection<T> collection, int count) where T : Context, ISettableContext<int>, new()
		{
			collection.Set(ContextUtils.MakeByIndex<T>(count));
		}

		public static void Set<T, TV>(this Collection<T> collection, IEnumerable<TV> values) where T : Context, ISettableContext<TV>, new()
		{
			collection.Set(values, ContextUtils.Make<T, TV>);
			if (AotFixes.False)
			{
				// this is needed for AOT (iOS) platforms to make sure the compiler generates needed stubs
				ContextUtils.Make<T, TV>(default(TV));
			}
		}

		public static void Set<T, TV1, TV2>(this Collection<T> collection, IEnumerable<TV1> values1,
			IEnumerable<TV2> values2)
			where T : Context, ISettableContext<TV1>, ISettableContext<TV2>, new()
		{
			collection.Set(values1, values2, ContextUtils.Make<T, TV1>, ContextUtils.Make<T, TV2>);
			if (AotFixes.False)
			{
				// this is needed for AOT (iOS) platforms to make sure the compiler generates needed stubs
				ContextUtils.Make<T, TV1>(default(TV1));
				ContextUtils.Make<T, TV2>(default(TV2));
			}
		}

		public static void Add<T, TV>(this Collection<T> collection, UserReadContext user, TV value) where T : SimpleContext, ISettableContext2<TV>, new()
	    {
	        collection.Add(ContextUtils.Make<T, TV>(user, value));
	    }


		public static void SetByIndex<T>(this Collection<T> collection, UserReadContext user, int count) where T : SimpleContext, ISettableContext2<int>, new()
		{
			collection.Set(ContextUtils.MakeByIndex<T>(user, count));
		}

		public static void Set<T, TV>(this Collection<T> collection, UserReadContext user, IEnumerable<TV> values) where T : SimpleContext, ISettableContext2<TV>, new()
		{
			// The lambda captures user, so every item is built with the same user context.
			collection.Set(values, v => ContextUtils.Make<T, TV>(user, v));
		}
		public static void Set<T, TV1, TV2>(this Collection<T> collection, UserReadContext user, IEnumerable<TV1> values1,
			IEnumerable<TV2> values2)
			where T : SimpleContext, ISettableContext2<TV1>, ISettableContext2<TV2>, new()
		{
			collection.Set(values1, values2, v => ContextUtils.Make<T, TV1>(user, v), v => ContextUtils.Make<T, TV2>(user, v));
		}

		/// <summary>
		/// Items are built into an array first, so make runs exactly count times. A count of 0
		/// clears the collection, and a negative count throws OverflowException when the array is
		/// created.
		/// </summary>
		public static void Set<T>(this Collection<T> collection, int count, Func<T> make) where T : Context
		{
			var arr = new T[count];
			for (var i = 0; i < count; i++)
			{
				arr[i] = make();
			}
			collection.Set(arr);
		}

		public static void Set<T, TV>(this Collection<T> collection, IEnumerable<TV> values, Func<TV, T> make) where T : Context
		{
			IEnumerable<T> enumerable = null;
			if (values != null)
			{
				// Select is lazy, so make runs only when Collection.Set reads the sequence.
				enumerable = values.Select(make);
			}
			collection.Set(enumerable);
		}

		/// <summary>
		/// The factory also gets each value's zero-based position in values.
		/// </summary>
		public static void Set<T, TV>(this Collection<T> collection, IEnumerable<TV> values, Func<TV, int, T> make) where T : Context
		{
			IEnumerable<T> enumerable = null;
			if (values != null)
			{
				enumerable = values.Select(make);
			}
			collection.Set(enumerable);
		}

		public static void Set<T, TV>(this Collection<T> collection, IEnumerable<TV> values1, IEnumerable<TV> values2, Func<TV, T> make)
			where T : Context
		{
			IEnumerable<T> enumerable;
			if (values1 == null)
			{
				if (values2 == null)
				{
					enumerable = null;
				}
				else
				{
					enumerable = values2.Select(make);
				}
			}
			else if (values2 == null)
			{
				enumerable = values1.Select(make);
			}
			else
			{
				// values1 items come first; when only one sequence is null, the other is used
				// alone.
				enumerable = values1.Concat(values2).Select(make);
			}
			collection.Set(enumerable);
		}

		public static void Set<T, TV1, TV2>(this Collection<T> collection, IEnumerable<TV1> values1, IEnumerable<TV2> values2, Func<TV1, T> make1, Func<TV2, T> make2)
			where T : Context
		{
			IEnumerable<T> enumerable;
			if (values1 == null)
			{
				if (values2 == null)
				{
					enumerable = null;
				}
				else
				{
					enumerable = values2.Select(make2);
				}
			}
			else if (values2 == null)
			{
				enumerable = values1.Select(make1);
			}
			else
			{
				// Each sequence keeps its own factory, and items from values1 come first.
				enumerable = values1.Select(make1).Concat(values2.Select(make2));
			}
			collection.Set(enumerable);
		}


		public static void Set<T>(this Collection<T> collection, IEnumerable<T> items1, IEnumerable<T> items2)
			where T : Context
		{
			// If both sequences are null, null is passed on and the collection is cleared.
			collection.Set(
				items1 == null ? items2 : items2 == null ? items1 : items1.Concat(items2)
			);
		}

		public static void Set2<T, TV>(this Collection<T> collection, IEnumerable<TV> values) where T : Context, ISettableContext<TV>, new()
		{
			// Each value becomes a setter function, so Set2 reuses items by position and creates
			// new ones only for values past the current Count.
			collection.Set2(values == null ? null : values.Select(v => MakeSetter<T, TV>(v)));
		}

		private static Func<T, T> MakeSetter<T, TV>(TV v)
			where T : Context, ISettableContext<TV>, new()
		{
			return delegate(T item) {
				// Set2 passes null for positions past the end, which is when a new item is
				// created.
				if (item == null)
				{
					item = new T();
				}
				// The item is set and returned, whether it is new or reused.
				item.Set(v);
				return item;
			};
		}

		public static void Set2<T, TV>(this Collection<T> collection, UserReadContext  user, IEnumerable<TV> values) where T : Context, ISettableContext2<TV>, new()
		{
			collection.Set2(values == null ? null : values.Select(v => MakeSetter<T, TV>(user, v)));
		}

		private static Func<T, T> MakeSetter<T, TV>(UserReadContext user, TV v)
			where T : Context, ISettableContext2<TV>, new()
		{
			return delegate(T item) {
				if (item == null)
				{
					item = new T();
				}
				// Same as the setter above, but the value is applied together with the user
				// context.
				item.Set(user, v);
				return item;
			};
		}
	}
}
