/*
 * Defines two data holders: one records the items added by a reward and whether it caused a
 * level-up, the other carries a discount quest's id, discount, bonuses, optional deadline, icons,
 * texts and weight.
 */
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Quests.Data;
using System.Collections.Generic;

namespace Assets.Model.Base.Gameplay.Quests
{
	public class RewardUndoState
	{
		public RewardUndoState()
		{
			// Created here so AddedItems is never null; callers can fill the list but cannot
			// replace it.
			AddedItems = new List<ItemObject>();
		}

		public List<ItemObject> AddedItems { get; private set; }
		public bool LevelUp { get; set; }
	}

	public class DiscountQuestData
	{
		public int QuestId;
		public QuestDepositDiscount DepositDiscount;
		public QuestBonuses Bonuses;
		public System.DateTime? TimeDeadline;
		public string DiscountIcon;
		public string DiscountBigIcon;
		public string Icon2;
		public bool ExpandedViewAvailable;
		public int? DiscountBonusPercents;

		public LocalizedText Name;
		public LocalizedText Text;
		public int Weight;
	}
}
