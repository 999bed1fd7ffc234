/*
 * Factory helpers that create a context with new T and fill it through SetFake or Set before
 * returning it. The MakeByIndex methods are lazy iterators, so items are created as the sequence
 * is read. Reading one of those sequences twice builds a fresh set of items each time.
 */
using System.Collections.Generic;
using Assets.Model.Base.Gameplay;

namespace Assets.ViewModel.Base.Common.Contextes.Core
{
	public static class ContextUtils
	{
		public static T MakeFake<T>() where T : Context, IFakeableContext, new()
		{
		    var item = new T();
			item.SetFake();
			return item;
		}

	    public static T Make<T, TV>(TV value) where T : Context, ISettableContext<TV>, new()
	    {
	        var item = new T();
            item.Set(value);
            return item;
	    }
		                                                          
		/// <summary>
		/// An extension on UserReadContext, so it can also be called as user.Make&lt;T,
		/// TV&gt;(value).
		/// </summary>
		public static T Make<T, TV>(this UserReadContext user, TV value) where T : SimpleContext, ISettableContext2<TV>, new()
		{
			var item = new T();
			item.Set(user, value);
			return item;
		}

		public static IEnumerable<T> MakeByIndex<T>(int count) where T : Context, ISettableContext<int>, new()
		{
			for (var i = 0; i < count; i++)
			{
				// Each item gets its zero-based position; for example, a count of 3 yields items
				// set to 0, 1 and 2.
				yield return Make<T>(i);
			}
		}

		public static IEnumerable<T> MakeByIndex<T>(UserReadContext user, int count) where T : Context, ISettableContext2<int>, new()
		{
			for (var i = 0; i < count; i++)
			{
				yield return Make<T>(user, i);
			}
		}

		public static T Make<T>(int index) where T : Context, ISettableContext<int>, new()
		{
			var item = new T();
			item.Set(index);
			return item;
		}

		public static T Make<T>(UserReadContext user, int index) where T : Context, ISettableContext2<int>, new()
		{
			var item = new T();
			item.Set(user, index);
			return item;
		}
	}
}
