/*
 * Holds daily quest settings read from JSON: refreshes per day and the delay between them, a cap
 * on closed quests, a minimal user level, quest types and quest descriptions. Each
 * DailyQuestDescription refers to its type through the integer DailyQuestTypeId, which matches a
 * DailyQuestType Id. No lookup between the two is defined here.
 */
using System;
using Json;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Common.Localization;
using System.Collections.Generic;

namespace Assets.Model.Base.Gameplay.Static.Data
{
	public class StaticDailyQuestData
	{
		[Json("r")]
		public Int32 RefreshesNumberPerDay;

		[Json("d")]
		public Double RefreshDelayHours;

		[Json("m")]
		public Int32 MaximumClosedQuests;

		[Json("t")]
		public List<DailyQuestType> DailyQuestTypes;

		[Json("q")]
		public List<DailyQuestDescription> QuestDescriptions;

		[Json("l")]
		public Int32 DailyQuestMinUserLevel;
	}
	
	public class DailyQuestDescription
	{
		[Json("i")]
		public Int32 QuestId;

		[Json("t")]
		public Int32 DailyQuestTypeId;

		[Json("n")]
		public LocalizedText Name;

		[Json("k")]
		public DailyQuestKind Kind;

		[Json("r")]
		public DailyQuestRareness Rareness;
	}

	public class DailyQuestType
	{
		[Json("i")]
		public Int32 Id;

		/// <summary>
		/// A plain string name, kept alongside the localized NameLocalized.
		/// </summary>
		[Json("n")]
		public String Name;
		
		[Json("l")]
		public LocalizedText NameLocalized;

		[Json("u")]
		public String IconUrl;

	}
}
