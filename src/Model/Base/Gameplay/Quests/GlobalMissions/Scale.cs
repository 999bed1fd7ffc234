/*
 * A generic step scale stored as a SortedList from comparable points to values. Because the keys
 * stay sorted, index 0 is always the lowest point and the last index the highest. Subclasses add
 * their own fields and wrap Add and Clone to return their own type.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using Json;

#endregion

namespace Assets.Model.Base.Gameplay.Quests.GlobalMissions
{
	public class Scale<TPoint, TValue> where TPoint : IComparable
	{
		[Json("s")]
		public SortedList<TPoint, TValue> Items = new SortedList<TPoint, TValue>();

		/// <summary>
		/// Ключи шкалы
		/// </summary>
		[JsonSkip]
		public IList<TPoint> Points
		{
			get
			{
				return Items.Keys;
			}
		}

		[JsonSkip]
		public IList<TValue> Values
		{
			get
			{
				return Items.Values;
			}
		}

		/// <summary>
		/// The copy gets the same keys and the same value references, so reference-type values are
		/// shared with the source rather than copied.
		/// </summary>
		public Scale<TPoint, TValue> Clone()
		{
			return Clone<Scale<TPoint, TValue>>();
		}

		/// <summary>
		/// Клонирует шкалу
		/// </summary>
		/// <returns></returns>
		protected TClone Clone<TClone>()
			where TClone : Scale<TPoint, TValue>, new()
		{
			var scale = new TClone();
			foreach (var item in Items)
				scale.Items.Add(item.Key, item.Value);

			return scale;
		}

		/// <summary>
		/// Добавляет точку на шкалу
		/// </summary>
		/// <param name="point"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public Scale<TPoint, TValue> Add(TPoint point, TValue value)
		{
			// SortedList.Add throws on a point that is already present, so each point can appear
			// only once.
			Items.Add(point, value);
			return this;
		}

		/// <summary>
		/// Finds the smallest point strictly greater than point. With points 10, 20 and 30 and
		/// point 15, the scan goes down from 30, takes 30 and then 20, and stops at 10, returning
		/// 20. A point of 30 or more returns false.
		/// </summary>
		public bool TryGetNext(TPoint point, out TPoint nextPoint, out TValue nextValue)
		{
			nextPoint = default(TPoint);
			nextValue = default(TValue);
			if (Items.Count == 0)
			{
				return false;
			}
			var maximum = Items.Count - 1;
			if (Items.Keys[maximum].CompareTo(point) <= 0)
			{
				return false;
			}
			for (var index = maximum; index >= 0; index--)
			{
				if (Items.Keys[index].CompareTo(point) > 0)
				{
					nextValue = Items.Values[index];
					nextPoint = Items.Keys[index];
					continue;
				}
				break;
			}
			return true;
		}

		/// <summary>
		/// The Optional attribute lets a caller omit the argument, which then defaults to
		/// default(TPoint) on an empty scale.
		/// </summary>
		public TPoint GetMaxPoint([Optional] TPoint defaultValue)
		{
			return (Items.Count == 0) ? defaultValue : Items.Last().Key;
		}

		public TPoint GetMinPoint([Optional] TPoint defaultValue)
		{
			return (Items.Count == 0) ? defaultValue : Items.First().Key;
		}
	}
}
