#region

using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Gameplay.Quests.Data;
using Json;

#endregion

namespace Assets.Model.Base.Gameplay.Quests.GlobalMissions
{
	/// <summary>
	/// Детерминированно меняющаяся шкала бонусов для GM. Состоит из групп бонусов, открывающихся по мере повышения счета.
	/// </summary>
	public class BonusScale : Scale<long, List<QuestBonuses>>
	{
		[Json(".l")]
		public string GroupTitleKey;

		/// <summary>
		/// Returns this as BonusScale so calls can be chained.
		/// </summary>
		public new BonusScale Add(long point, List<QuestBonuses> value)
		{
			return (BonusScale)base.Add(point, value);
		}

		/// <summary>
		/// Copies only Items; GroupTitleKey is not carried over to the clone.
		/// </summary>
		public new BonusScale Clone()
		{
			return base.Clone<BonusScale>();
		}

		/// <summary>
		/// Возвращает текущую группу бонусов. Если group не найден, то значение defaultValue
		/// </summary>
		/// <param name="point"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		public List<QuestBonuses> GetCurrent(long point, List<QuestBonuses> defaultValue = null)
		{
			List<QuestBonuses> value;
			return TryGetCurrent(point, out value) ? value : defaultValue;
		}

		/// <summary>
		/// Merges every group whose point is at or below point, lowest point first. Position i in
		/// each group is merged into position i of the result. For example, thresholds 0:[A] and
		/// 100:[B,C] at point 150 give [A.Merge(B), C].
		/// </summary>
		bool TryGetCurrent(long point, out List<QuestBonuses> value)
		{
			value = null;

			if (Items.Count == 0)
			{
				return false;
			}

			// A point below the first threshold has no open group, so the call returns false and
			// GetCurrent falls back to defaultValue.
			if (point.CompareTo(Items.Keys[0]) < 0)
			{
				return false;
			}

			// TakeWhile relies on Items being sorted by key, which SortedList guarantees.
			var groups = Items.TakeWhile(p => p.Key <= point).Select(p=>p.Value).ToList();

			value = new List<QuestBonuses>();

			foreach (var group in groups)
			{
				for (var i = 0; i < group.Count; i++)
				{
					if (value.Count <= i)
					{
						value.Add(group[i]);
						continue;
					}

					// A later group may be shorter than the result; result entries past its length
					// stay as they were.
					value[i] = value[i].Merge(group[i]);
				}
			}

			return true;
		}
	}
}
