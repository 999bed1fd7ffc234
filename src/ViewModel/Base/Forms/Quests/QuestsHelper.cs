/*
 * Static helpers that let the quest views read and act on a quest's first completion condition.
 * Each method looks only at Completions[0] and tests its building, technology, troops, stats and
 * battle parts in its own order, so the first part found decides. FetchTargetSot and FetchTargetSo
 * resolve the static type or the live scene object behind that condition. GetCounts and the two
 * string builders turn the condition into progress text. NeedGotoButton decides whether a jump is
 * offered, GotoQuest performs it by opening a form or the map, and ClaimReward chains reward
 * alerts ahead of the claim itself.
 */
using System;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Quests;
using Assets.Model.Base.Gameplay.Quests.Completions;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.Forms.BuildingShop;
using Assets.ViewModel.Base.Forms.TechInfo;
using Assets.ViewModel.Base.Forms.TradeGateway;
using Assets.ViewModel.Base.Forms.UnitShop;

namespace Assets.ViewModel.Base.Forms.Quests
{
	public class QuestsHelper
	{
		public static SceneObjectType FetchTargetSot(QuestState state)
		{
			// -1 marks "no id found". It stays -1 when the first completion has no building,
			// technology or troops part, and the method then returns null instead of looking up a
			// type.
			int sotId = -1;
			if (state.Completions == null || !AotFixes.AotAny(state.Completions) || state.Completions[0] == null)
			{
				return null;
			}
			QuestCompletion questCompletion = state.Completions[0];
			if (questCompletion.ByBuilding != null)
			{
				sotId = questCompletion.ByBuilding.SotId;
			}
			else if (questCompletion.ByTechnology != null)
			{
				sotId = questCompletion.ByTechnology.SotId;
			}
			else if (questCompletion.ByTroops != null)
			{
				// The troop type id is used directly as a scene object type id, so troops resolve
				// through the same static lookup as buildings and technologies.
				sotId = (int)questCompletion.ByTroops.TroopsTypeId;
			}
			return (sotId == -1) ? null : StaticData.GetObjectType(sotId);
		}

		public static SceneObject FetchTargetSo(UserReadContext user, QuestState state)
		{
			// Unlike FetchTargetSot, this indexes Completions without a null or empty check, so a
			// caller must pass a state with at least one completion; NeedGotoButton calls it only
			// after making sure of that.
			QuestCompletion questCompletion = state.Completions[0];
			SceneObject sceneObject = null;
			if (questCompletion.ByBuilding != null)
			{
				// Searches buildings of the required type, passing Level - 1 as the second
				// argument, and takes the first one whose InProgress is set; the result is null
				// when none is under way.
				sceneObject = (from b in user.Sector.GetBuildingsByType(questCompletion.ByBuilding.SotId, questCompletion.ByBuilding.Level - 1)
				where b.InProgress
				select b).FirstOrDefault();
			}
			else if (questCompletion.ByTechnology != null)
			{
				// A technology is looked up directly in the user's technology table by its type
				// id; troops, stats and battle conditions leave the result null.
				sceneObject = user.Technologies[questCompletion.ByTechnology.SotId];
			}
			return sceneObject;
		}

		/// <summary>
		/// Both counts are ref parameters, so when the completion has none of the handled parts
		/// they keep the caller's values and only the final clamp applies.
		/// </summary>
		public static void GetCounts(UserReadContext user, QuestCompletion completion, ref long currentCount, ref long requiredCount)
		{
			if (completion.ByBuilding != null)
			{
				currentCount = completion.ByBuilding.CountBuilt;
				// A negative CountBuilt means the completion carries no count, so the method
				// counts the built buildings of that type in the sector instead.
				if (currentCount < 0L)
				{
					currentCount = user.Sector.GetBuildingsByType(completion.ByBuilding.SotId).Count((SceneObject b) => b.IsBuilt);
				}
				requiredCount = completion.ByBuilding.CountRequired;
			}
			else if (completion.ByTroops != null)
			{
				currentCount = completion.ByTroops.CountBuilt;
				requiredCount = completion.ByTroops.CountRequired;
			}
			else if (completion.ByTechnology != null)
			{
				// A technology condition has no partial progress and always reports 1 of 1.
				currentCount = 1L;
				requiredCount = 1L;
			}
			else if (completion.ByStats != null)
			{
				// The casts to long drop any fractional part of the stat value and of the required
				// value.
				currentCount = (long) user.Stats.GetValue(completion.ByStats.StatsTypeId);
				requiredCount = (long) completion.ByStats.ValueRequired;
			}
			// Clamps progress so it never reads past the goal: 5 built of 3 required becomes 3 of
			// 3.
			currentCount = ((currentCount < requiredCount) ? currentCount : requiredCount);
		}

		public static string BuildCountedProgressString(long currentCount, long requiredCount)
		{
			// Joins the two localized labels and the two numbers with single spaces, in the order
			// label, current, label, required.
			return string.Format("{0} {1} {2} {3}", Localization.Get("forms-formQuest_progressControl_ready"), currentCount, Localization.Get("forms-formSenate_sectorStatisticsControl_from"), requiredCount);
		}

		public static string BuildSoProgressString(UserReadContext user, QuestState state)
		{
			// A quest without completions, or one already completed, shows no text.
			if (state.Completions == null || !AotFixes.AotAny(state.Completions) || state.StateId == QuestStateId.Completed)
			{
				return string.Empty;
			}
			QuestCompletion questCompletion = state.Completions[0];
			SceneObject sceneObject = null;
			if (questCompletion.ByBuilding != null)
			{
				// Uses the same search as FetchTargetSo, but tests ConstructionInfo.IsInProgress
				// instead of InProgress.
				sceneObject = (from b in user.Sector.GetBuildingsByType(questCompletion.ByBuilding.SotId, questCompletion.ByBuilding.Level - 1)
				where b.ConstructionInfo.IsInProgress
				select b).FirstOrDefault();
			}
			else if (questCompletion.ByTechnology != null)
			{
				sceneObject = user.Technologies[questCompletion.ByTechnology.SotId];
			}
			// Only an object whose construction has a start time gets a countdown; a missing
			// remaining time is shown as zero.
			if (sceneObject != null && sceneObject.ConstructionInfo.ConstructionStartTime.HasValue)
			{
				TimeSpan leftTime = sceneObject.ConstructionInfo.LeftTime ?? new TimeSpan(0L);
				return Localization.Format("forms-formSenate_sectorStatisticsControl_ready_in", DateFormatHelper.GetDateTimeString(leftTime, DateFormatModes.Full, false, false, false));
			}
			return string.Empty;
		}

		public static bool NeedGotoButton(UserReadContext user, QuestState state)
		{
			// The checks run in order and the first match decides. A troops condition or one of
			// the two listed prototypes therefore returns true before the building and technology
			// check is reached.
			if (state == null || state.StateId == QuestStateId.Completed)
			{
				return false;
			}
			QuestCompletion questCompletion = ((state.Completions == null || !AotFixes.AotAny(state.Completions)) ? null : state.Completions[0]);
			if (questCompletion != null && questCompletion.ByTroops != null)
			{
				return true;
			}
			// These two prototypes get a button whatever their completion is, even when there is
			// none.
			if (state.PrototypeId == (int)QuestPrototypeId.CreateOrAcceptTradingOffer || state.PrototypeId == (int)QuestPrototypeId.CreateFirstHeroItem)
			{
				return true;
			}
			if (questCompletion != null && (questCompletion.ByBuilding != null || questCompletion.ByTechnology != null))
			{
				SceneObject sceneObject = FetchTargetSo(user, state);
				// For a building or technology, the button is hidden only while the target is in
				// progress, so the player is not sent to something already under way.
				return sceneObject == null || !sceneObject.InProgress;
			}
			if (questCompletion != null && questCompletion.ByBattle != null)
			{
				return true;
			}
			if (questCompletion != null && questCompletion.ByStats != null)
			{
				// Only these stat kinds are offered a jump; every other stat falls through to
				// false.
				switch (questCompletion.ByStats.StatsTypeId)
				{
				case StatsTypeId.InfantryTroopsTraining:
				case StatsTypeId.ArmouredTroopsTraining:
				case StatsTypeId.ArtilleryTroopsTraining:
				case StatsTypeId.AerospaceTroopsTraining:
				case StatsTypeId.AttackingTroopsTraining:
				case StatsTypeId.DefensiveTroopsTraining:
				case StatsTypeId.OwnOffersAccepted:
				case StatsTypeId.CyborgsCreated:
				case StatsTypeId.DecorBuildings:
				case StatsTypeId.DefensiveBuildings:
					return true;
				}
			}
			return false;
		}

		public static void GotoQuest(QuestState state)
		{
			if (state == null || state.Completions == null || !AotFixes.AotAny(state.Completions))
			{
				return;
			}
			QuestCompletion questCompletion = state.Completions[0];
			if (questCompletion.ByBuilding != null)
			{
				QuestCompletionByBuilding byBuilding = questCompletion.ByBuilding;
				// Above level 1, the player's highest-level building of that type is opened, and
				// nothing happens if there is none. At level 1 or below, the building shop opens
				// on that type instead.
				if (byBuilding.Level > 1)
				{
					// The read context is held only while the building is looked up and the form
					// is opened, and the using block then disposes it.
					using (UserReadContext userReadContext = AppModel.ReadUser())
					{
						SceneObject buildingWithMaxLevel = userReadContext.Sector.GetBuildingWithMaxLevel(byBuilding.SotId);
						if (buildingWithMaxLevel != null)
						{
							AppViewModel.Forms.OpenBuilding(buildingWithMaxLevel);
						}
					}
				}
				else
				{
					// SlotId receives the building type id, so the shop opens on that type.
					AppViewModel.Forms.Open(FormType.BuildingShopForm, new BuildingShopContext.State
					{
						SlotId = byBuilding.SotId
					});
				}
			}
			else if (questCompletion.ByTechnology != null)
			{
				SceneObjectType objectType = StaticData.GetObjectType(questCompletion.ByTechnology.SotId);
				using (UserReadContext userReadContext = AppModel.ReadUser())
				{
					AppViewModel.Forms.Open(FormType.TechnologyInfoForm, new TechInfoContext.State(userReadContext, objectType));
				}
			}
			else if (questCompletion.ByTroops != null)
			{
				AppViewModel.Forms.Open(FormType.UnitShopForm, new UnitShopContext.State
				{
					ScrollToSceneObjectTypeId = (int)questCompletion.ByTroops.TroopsTypeId
				});
			}
			else if (questCompletion.ByStats != null)
			{
				// Each troop-training stat opens the unit shop on its matching tab. Attacking and
				// defensive training open the shop with no tab chosen, and the offers and cyborg
				// stats do nothing here.
				switch (questCompletion.ByStats.StatsTypeId)
				{
				case StatsTypeId.DecorBuildings:
				case StatsTypeId.DefensiveBuildings:
					AppViewModel.Forms.Open(FormType.BuildingShopForm, new BuildingShopContext.State
					{
						TabToOpen = BuildingShopContext.Tabs.Defense
					});
					break;
				case StatsTypeId.InfantryTroopsTraining:
					AppViewModel.Forms.Open(FormType.UnitShopForm, new UnitShopContext.State
					{
						TabToOpen = UnitShopContext.Tab.Infantry
					});
					break;
				case StatsTypeId.ArmouredTroopsTraining:
					AppViewModel.Forms.Open(FormType.UnitShopForm, new UnitShopContext.State
					{
						TabToOpen = UnitShopContext.Tab.Armoured
					});
					break;
				case StatsTypeId.ArtilleryTroopsTraining:
					AppViewModel.Forms.Open(FormType.UnitShopForm, new UnitShopContext.State
					{
						TabToOpen = UnitShopContext.Tab.Artillery
					});
					break;
				case StatsTypeId.AerospaceTroopsTraining:
					AppViewModel.Forms.Open(FormType.UnitShopForm, new UnitShopContext.State
					{
						TabToOpen = UnitShopContext.Tab.Aerospace
					});
					break;
				case StatsTypeId.AttackingTroopsTraining:
				case StatsTypeId.DefensiveTroopsTraining:
					AppViewModel.Forms.Open(FormType.UnitShopForm);
					break;
				case StatsTypeId.OwnOffersAccepted:
				case StatsTypeId.CyborgsCreated:
					break;
				}
			}
			else if (questCompletion.ByBattle != null)
			{
				// A battle condition closes every popup and form before switching the scene to the
				// map.
				AppViewModel.CloseAllPopups();
				AppViewModel.Forms.Close();
				AppViewModel.SceneManager.OpenMap();
			}
			else if (state.PrototypeId == (int)QuestPrototypeId.CreateOrAcceptTradingOffer)
			{
				// Reached only when the first completion has none of the parts checked above; it
				// opens the trade gateway on its technologies tab.
				AppViewModel.Forms.Open(FormType.TradeGatewayForm, new TradeGatewayContext.State
				{
					TabToOpen = TradeGatewayContext.Tab.Technologies
				});
			}
		}

		/// <summary>
		/// The troop reward alert runs first, then the resource alert, and claimAction runs last as
		/// the continuation of whichever alert runs. With troops and resources the chain is troops
		/// alert, resources alert, claim. With resources only it is resources alert, then claim.
		/// With neither, the claim runs at once.
		/// </summary>
		public static void ClaimReward(QuestBonuses bonuses, System.Action claimAction)
		{
			System.Action callbackAction = delegate
			{
				if (bonuses.Resources != null)
				{
					UsersHelper.ShowAlertAddResourcesNotSave(bonuses.Resources, claimAction, null);
				}
				else
				{
					claimAction.Invoke();
				}
			};
			if (bonuses.Troops != null)
			{
				// callbackAction is passed as the troops alert's continuation, so the resource
				// step and the claim follow that alert.
				UsersHelper.ShowAlertAddTroopsNotSave(bonuses.Troops, callbackAction, null);
			}
			else if (bonuses.Resources != null)
			{
				callbackAction.Invoke();
			}
			else
			{
				claimAction.Invoke();
			}
		}
	}
}
