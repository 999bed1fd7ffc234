/*
 * Maps three reward sources onto one private CustomBonuses struct: a user prize, quest bonuses and
 * a raid story bonus. Each Convert overload copies only the fields its source has. Any field it
 * does not set keeps its default of zero, false or null. The list fields share the source's list
 * instances rather than copies.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Gameplay.LoyalityProgram.Data;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Raids.Data;
using Assets.Model.Base.Gameplay.Technologies;
using Assets.ViewModel.Base.Common.Contextes;

namespace Assets.ViewModel.Base.Forms.Questinfo
{
	public static class TrophiesHelper
	{
		public enum RewardDisplayMode
		{
			Small,
			Normal
		}

		/// <summary>
		/// A user prize supplies no id, skin types, workers, non-item bonuses, weights or
		/// collection-range values, so those fields stay at their defaults.
		/// </summary>
		private static CustomBonuses Convert(UserPrize uPrize)
		{
			var bonuses = new CustomBonuses();
			bonuses.Resources = uPrize.Resources;
			bonuses.DrawingParts = uPrize.DrawingParts;
			bonuses.Troops = uPrize.Troops;
			bonuses.Experience = uPrize.Experience;
			bonuses.SkillPoints = uPrize.SkillPoints;
			bonuses.ArtifactTypes = uPrize.ArtifactTypes;
			bonuses.BlackMarketItems = uPrize.BlackMarketItems;
			bonuses.VipPoints = uPrize.VipPoints;
			return bonuses;
		}

		/// <summary>
		/// Being a struct, it is copied on assignment, but the lists and dictionary inside are
		/// shared between copies.
		/// </summary>
		private struct CustomBonuses
		{
			public int BonusesId;
			public Model.Base.Gameplay.Common.Resources Resources;
			public List<DrawingPart> DrawingParts;
			public Model.Base.Gameplay.Troops.Troops Troops;
			public long Experience;
			public int SkillPoints;
			public int VipPoints;
			public List<int> ArtifactTypes;
			public List<int> SectorSkinTypes;
			public Dictionary<int, int> BlackMarketItems;
			public int ConstructionWorkers;
			public List<NonItemBonus> NonItemBonuses;
			public QuestBonusesWeights Weights;

			public int MinUserCollectedCount;
			public int MaxUserCollectedCount;
			public int FloorBonusValue;
			public int MinBonusValue;
			public int BonusValueStep;
			public int? BonusMiniGameCoin;
			public bool MoveTroopsBonusToBunker;
		}

		private static CustomBonuses Convert(QuestBonuses qBonuses)
		{
			var bonuses = new CustomBonuses();
			bonuses.BonusesId = qBonuses.BonusesId;
			bonuses.Resources = qBonuses.Resources;
			bonuses.DrawingParts = qBonuses.DrawingParts;
			bonuses.Troops = qBonuses.Troops;
			bonuses.Experience = qBonuses.Experience;
			bonuses.SkillPoints = qBonuses.SkillPoints;
			bonuses.VipPoints = qBonuses.VipPoints;
			bonuses.ArtifactTypes = qBonuses.ArtifactTypes;
			bonuses.SectorSkinTypes = qBonuses.SectorSkinTypes;
			// Builds a new dictionary from item id to count, storing a count of 0 as 1; duplicate
			// ids make ToDictionary throw.
			bonuses.BlackMarketItems = qBonuses.Items.ToDictionary(io=>io.Id,io=>io.Count == 0 ? 1: io.Count);
			bonuses.ConstructionWorkers = qBonuses.ConstructionWorkers;
			bonuses.NonItemBonuses = qBonuses.NonItemBonuses;

			bonuses.MinUserCollectedCount = qBonuses.MinUserCollectedCount;
			bonuses.MaxUserCollectedCount = qBonuses.MaxUserCollectedCount;
			bonuses.FloorBonusValue = qBonuses.FloorBonusValue;
			bonuses.MinBonusValue = qBonuses.MinBonusValue;
			bonuses.BonusValueStep = qBonuses.BonusValueStep;
			bonuses.BonusMiniGameCoin = qBonuses.BonusMiniGameCoin;
			bonuses.MoveTroopsBonusToBunker = qBonuses.MoveTroopsBonusToBunker;
			bonuses.Weights = qBonuses.Weights;

			return bonuses;
		}

		/// <summary>
		/// Only resources, troops and skill points come across; every other field stays at its
		/// default.
		/// </summary>
		private static CustomBonuses Convert(RaidLocationStoryBonus rBonuses)
		{
			var bonuses = new CustomBonuses();
			bonuses.Resources = rBonuses.Resources;
			bonuses.Troops = rBonuses.Troops;
			bonuses.SkillPoints = rBonuses.SkillPoints;
			return bonuses;
		}
	}
}
