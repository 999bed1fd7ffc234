/*
 * QuestCompletion bundles nullable sub-records, one for each kind of completion condition, and
 * maps them under short JSON keys. Its two query methods read only the ByServer and ByBattle
 * branches, and ByServer takes precedence when both are set. The static TryComplete helpers on the
 * building, technology, drawing and troops records each pass a predicate to
 * user.Quests.TryCompleteQuestCompletions. That predicate returns true once its condition holds,
 * and it may advance a stored counter as a side effect. The client variant instead finds an
 * in-progress quest and issues a TryCompleteQuestCmd, while the remaining records are plain data,
 * two of them with shallow clone helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.EntityEffects.Data;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Technologies;
using Assets.Model.Base.Gameplay.Troops;
using Json;

namespace Assets.Model.Base.Gameplay.Quests.Completions
{
	public class QuestCompletion
	{
		[Json.Json("s")]
		public QuestCompletionStateId StateId;
		[Json.Json("c")]
		public QuestCompletionByClient ByClient;
		[Json.Json("b")]
		public QuestCompletionByBuilding ByBuilding;
		[Json.Json("t")]
		public QuestCompletionByTechnology ByTechnology;
		[Json.Json("d")]
		public QuestCompletionByDrawingOrTechnology ByDrawingOrTechnology;
		[Json.Json("p")]
		public QuestCompletionByTroops ByTroops;
		[Json.Json("e")]
		public QuestCompletionByServer ByServer;
		[Json.Json("f")]
		public QuestCompletionByBattle ByBattle;
		[Json.Json("a")]
		public QuestCompletionByStats ByStats;
		[Json.Json("g")]
		public QuestCompletionGlobalMission GlobalMission;
		[Json.Json("r")]
		public QuestCompletionGiftBoxes GiftBoxes;
		[Json.Json("o")]
		public QuestCompletionRaidLocation RaidLocation;
		[Json.Json("y")]
		public QuestCompletionPvP PvP;
		[Json.Json("l")]
		public QuestCompletionDaily Daily;

		/// <summary>
		/// Picks progress numbers in a fixed order: server counts first, then a battle resource
		/// target, then a battle robbery target. If none applies, both numbers come back null and
		/// no bar is shown, which also covers a ByBattle with neither target set. A bar is shown
		/// only when the requirement exceeds one, so a 1-of-1 condition shows no bar.
		/// </summary>
		public void GetAlreadyCollectedAndRequiredCount(
			out double? alreadyCollected,
			out double? required,
			out bool showProgressBar)
		{
			if (this.ByServer != null)
			{
				alreadyCollected = this.ByServer.CountCollected;
				required = this.ByServer.CountRequired;
				showProgressBar = required.HasValue && (required.Value > 1.0);

				return;
			}

			if (this.ByBattle != null)
			{
				if (this.ByBattle.TargetResources.HasValue)
				{
					alreadyCollected = this.ByBattle.GotResources;
					required = this.ByBattle.TargetResources;
					// With a resource target set, the robbery target can still turn the bar on;
					// for example TargetResources 1 with InitialRobberyCount 3 shows a bar.
					showProgressBar = (required.GetValueOrDefault() > 1.0)
						|| (this.ByBattle.InitialRobberyCount.GetValueOrDefault() > 1);
					return;
				}

				if (this.ByBattle.InitialRobberyCount.HasValue)
				{
					// RobberyCount is reported as the amount collected, measured against
					// InitialRobberyCount as the requirement.
					alreadyCollected = this.ByBattle.RobberyCount;
					required = (double?)this.ByBattle.InitialRobberyCount;
					showProgressBar = ((double)required > 1.0);
					return;
				}
			}

			showProgressBar = false;
			alreadyCollected = null;
			required = null;
		}

		/// <summary>
		/// Returns the server's VisibleParam if a server condition exists. Otherwise it returns the
		/// battle's minimum user level, then the battle's initial robbery count, and null if
		/// neither is set. When both battle values are present, MinDemandedUserLevel wins.
		/// </summary>
		public long? GetVisibleParam()
		{
			if (this.ByServer != null)
			{
				return this.ByServer.VisibleParam;
			}

			if (this.ByBattle != null)
			{
				if (this.ByBattle.MinDemandedUserLevel.HasValue)
				{
					return (this.ByBattle.MinDemandedUserLevel.HasValue
						? ((long)this.ByBattle.MinDemandedUserLevel.Value)
						: default(long?));
				}

				if (this.ByBattle.InitialRobberyCount.HasValue)
				{
					return (this.ByBattle.InitialRobberyCount.HasValue
						? ((long)this.ByBattle.InitialRobberyCount.Value)
						: default(long?));
				}
			}

			return null;
		}
	}

	public class QuestCompletionByBattle
	{
		[Json.Json("a")]
		public bool Attack;
		[Json.Json("o")]
		public TroopsOrderId OrderId;
		[Json.Json("s")]
		public bool SuccessfulOnly;
		[Json.Json("p")]
		public double GotResources;
		[Json.Json("r")]
		public double? TargetResources;
		[Json.Json("n")]
		public int? MinDemandedUserLevel;
		[Json.Json("c")]
		public int RobberyCount;
		[Json.Json("i")]
		public int? InitialRobberyCount;
	}

	public class QuestCompletionByBuilding
	{
		[Json.Json("i")]
		public int SotId;
		[Json.Json("l")]
		public int Level;
		[Json.Json("r")]
		public int CountRequired;
		[Json.Json("b")]
		public int CountBuilt;

		/// <summary>
		/// A completion matches a building of the same SotId whose level is at least the required
		/// one, so a level-3 building also counts toward a level-2 requirement.
		/// </summary>
		public static void TryComplete(UserEditContext user, int sotId, int level)
		{
			user.Quests.TryCompleteQuestCompletions(completion =>
				{
					var build = completion.ByBuilding;
					if (build == null || build.SotId != sotId || build.Level > level)
					{
						return false;
					}

					// A negative CountBuilt switches to counting the sector's existing buildings
					// through GetBuildings. Otherwise the stored counter is incremented in place
					// on every matching call, even when the result is still short. For example,
					// CountBuilt 2 with CountRequired 3 becomes 3, and the completion is met.
					var count = (build.CountBuilt < 0)
						? user.Sector.GetBuildings(sotId, level).Count()
						: ++build.CountBuilt;

					return count >= build.CountRequired;
				});
		}
	}

	public class QuestCompletionByClient
	{
		[Json.Json("c")]
		public QuestCompletionByClientCode Code;
		[Json.Json("p")]
		public long Param;

		/// <summary>
		/// Looks for the first in-progress client quest state that holds a client completion with
		/// this code and param. It then sends a TryCompleteQuestCmd built from that quest's first
		/// client completion, and sends nothing when no quest matches.
		/// </summary>
		public static void TryComplete(UserReadContext user, QuestCompletionByClientCode code, int param = 0)
		{
			var qs = user.Quests.ClientStates.FirstOrDefault((i) => i.Completions.FirstOrDefault((c) => (c.ByClient != null) && (c.ByClient.Code == code) && (c.ByClient.Param == param)) != null && i.StateId == QuestStateId.InProgress);
			if (qs != null)
			{
				var qc = qs.Completions.FirstOrDefault((c) => c.ByClient != null);
				if (qc != null)
				{
					new TryCompleteQuestCmd(qc.ByClient.Code, qc.ByClient.Param).Execute();
				}
			}
		}
	}

	public class QuestCompletionByDrawingOrTechnology
	{
		[Json.Json("i")]
		public int DrawingId;
		[Json.Json("l")]
		public int Part;

		public static void TryComplete(UserEditContext user, int drawingId, int part, int level)
		{
			// The predicate only checks that the completion is a drawing-or-technology one and
			// ignores the level argument. The technology check uses drawingId minus 100 at level 1.
			user.Quests.TryCompleteQuestCompletions(completion => completion.ByDrawingOrTechnology != null &&
				(user.Drawings.HasDrawingPart(new DrawingPart { TypeId = drawingId, Part = part }) ||
				user.Technologies.HasActiveTechnology(drawingId - 100, 1)));
		}
	}

	/// <summary>
	/// These counts are not updated in this file; QuestCompletion reports CountCollected against
	/// CountRequired and returns VisibleParam for display.
	/// </summary>
	public class QuestCompletionByServer
	{
		[Json.Json("c")]
		public QuestCompletionByServerCode Code;
		[Json.Json("p")]
		public long Param;
		[Json.Json("t")]
		public long CountRequired;
		[Json.Json("v")]
		public long CountCollected;
		[Json.Json(".l")]
		public long VisibleParam;
	}

	public class QuestCompletionByStats
	{
		[Json.Json("t")]
		public StatsTypeId StatsTypeId;
		[Json.Json("g")]
		public int GameCenterAchievementId;
		[Json.Json("v")]
		public double ValueRequired;
		[Json.Json("l")]
		public int Level;
		[Json.Json("m")]
		public int MaxLevel;
	}

	public class QuestCompletionByTechnology
	{
		[Json.Json("i")]
		public int SotId;
		[Json.Json("l")]
		public int Level;

		/// <summary>
		/// Matches only an exact SotId and level pair and then asks whether that technology is
		/// active, so a level-2 call never satisfies a level-1 requirement here.
		/// </summary>
		public static void TryComplete(UserEditContext user, int typeId, int level)
		{
			user.Quests.TryCompleteQuestCompletions(completion =>
			{
				var technology = completion.ByTechnology;
				if (technology == null || technology.SotId != typeId || technology.Level != level)
				{
					return false;
				}

				return user.Technologies.HasActiveTechnology(typeId, level);
			});
		}
	}

	public class QuestCompletionByTroops
	{
		[Json.Json("i")]
		public TroopsTypeId TroopsTypeId;
		[Json.Json("r")]
		public long CountRequired;
		[Json.Json("b")]
		public long CountBuilt;
		[Json.Json("s")]
		public bool StrictTypeMatch;
		[Json.Json("d")]
		public DateTime? Deadline;

		public static void TryComplete(UserEditContext user, TroopsTypeId type, long countBuilt)
		{
			user.Quests.TryCompleteQuestCompletions(completion =>
			{
				var troop = completion.ByTroops;
				// Without StrictTypeMatch, both the stored type and the built type are mapped to
				// their gold variant, so the regular and gold versions count as the same type.
				if ((troop == null) || (GetUnifiedId(troop.TroopsTypeId, troop.StrictTypeMatch) != GetUnifiedId(type, troop.StrictTypeMatch)))
				{
					return false;
				}

				// The comparison below uses the accumulated count; countBuilt itself stays the
				// batch size for the next completion.
				long count;
				// A non-negative CountBuilt accumulates batches: 4 plus a batch of 3 gives 7,
				// which is met when CountRequired is at most 7. A negative value means the user's
				// current troop totals are read instead of a counter.
				if (troop.CountBuilt >= 0L)
				{
					troop.CountBuilt += countBuilt;
					count = troop.CountBuilt;
				}
				else
				{
					var calculatedTroops = user.Troops.Get();

					if (troop.StrictTypeMatch)
					{
						count = calculatedTroops.Get(type);
					}
					else
					{
						// Non-strict matching adds the regular and gold totals of the built type.
						count = calculatedTroops.Get(type.ToRegular()) + calculatedTroops.Get(type.ToGold());
					}
				}
				
				return count >= troop.CountRequired;
			});
		}

		private static TroopsTypeId GetUnifiedId(TroopsTypeId type, bool strict)
		{
			return strict
				? type
				: type.ToGold();
		}
	}

	public class QuestCompletionDaily
	{
		[Json.Json("d")]
		public double DurationMinutes;
		[Json.Json(".i")]
		public bool CompletedByItem;
	}

	public class QuestCompletionGiftBoxes
	{
		[Json.Json("r")]
		public long CountRequired;
		[Json.Json("b")]
		public long CountGathered;

		/// <summary>
		/// Shallow copy via MemberwiseClone; both fields are longs, so the copy's counts change
		/// independently of the original.
		/// </summary>
		public QuestCompletionGiftBoxes ClonePrototype()
		{
			return (QuestCompletionGiftBoxes)MemberwiseClone();
		}
	}

	public class QuestCompletionGlobalMission
	{
		[Json.Json("b")]
		public long BonusUserCurrent;
		[Json.Json("l")]
		public int UserLeague;
		[Json.Json("u")]
		public int UiLeague;
		[Json.Json("s")]
		public GlobalMissionStateId State;
		[Json.Json("n")]
		public long BonusTotalRequired;
		[Json.Json("c")]
		public long BonusTotalCurrent;

		/// <summary>
		/// Shallow copy via MemberwiseClone.
		/// </summary>
		public QuestCompletionGlobalMission ClonePrototype()
		{
			return (QuestCompletionGlobalMission)MemberwiseClone();
		}
	}

	/// <summary>
	/// Pairs a points value with its bonuses; QuestCompletionPvP keeps a list of these next to
	/// PointsGathered.
	/// </summary>
	public class StepBonuses
	{
		[Json.Json("p")]
		public long Points;
		[Json.Json("b")]
		public QuestBonuses Bonuses;

		public StepBonuses(long points, QuestBonuses bonuses)
		{
			Points = points;
			Bonuses = bonuses;
		}
	}

	public class QuestCompletionPvP
	{
		[Json.Json("g")]
		public long PointsGathered;
		[Json.Json("b")]
		public List<StepBonuses> Bonuses;
		[Json.Json("l")]
		public int UserLeague;
	}

	public class QuestCompletionRaidLocation
	{
		[Json.Json("y")]
		public int? StoryId;
		[Json.Json("p")]
		public int? StepId;
		[Json.Json("l")]
		public int RaidLocationLevel;
	}
}
