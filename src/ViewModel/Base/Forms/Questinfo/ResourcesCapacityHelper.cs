/*
 * Decides whether a building's stored output can be collected and, before a reward is granted,
 * checks whether resource limits would cut that reward. CheckResourcesLosses runs CalculateLosses
 * for each positive reward resource. Each overflow looks up a storage building through
 * CheckResourceStoreBuildings. A capacity alert popup then either runs the caller's callback or
 * opens the building form. The user read context is open only for the calculations and is closed
 * before any popup appears, so the popup callbacks capture the found object and type rather than
 * the context.
 */
using System;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.Forms.BuildingInfo;
using Assets.ViewModel.Base.Popups;

namespace Assets.ViewModel.Base.Forms.Questinfo
{
	public static class ResourcesCapacityHelper
	{
		/// <summary>
		/// Returns false when storage holds less than one unit or the building is queued, and true
		/// when it was never collected. Otherwise the elapsed time must strictly exceed the
		/// configured minimum, so with a 10-minute minimum, exactly 10 minutes elapsed still
		/// returns false.
		/// </summary>
		public static bool GetCanCollect(UserReadContext user, SceneObject sceneObject)
		{
			if (sceneObject.BuildingInfo.LocalStorage.GetAny() < 1 ||
				user.Sector.IsClickedBuildingInQueue(sceneObject.Id))
				return false;

			if (sceneObject.BuildingInfo.LastTimeCollected == null)
				return true;

			var minimumCollectionIntervalMinutes = AppModel.Settings.Features.LocalStorage.MinimumCollectionIntervalMinutes;
			return user.Normalization.Time - sceneObject.BuildingInfo.LastTimeCollected.Value > TimeSpan.FromMinutes(minimumCollectionIntervalMinutes);
		}

		/// <summary>
		/// Returns an object to offer for storage. It offers a new purchase when none of this type
		/// exist or when all are at max level, and otherwise the highest-level upgradable building.
		/// It returns null when the maxed count equals the limit of the first building's type.
		/// </summary>
		public static SceneObject CheckResourceStoreBuildings(UserReadContext user, int sotId)
		{
			var buildings = user.Sector.GetBuildingsByType(sotId).ToList();
			SceneObject building = null;

			if (buildings.Count == 0)
			{
				building = user.Buying.GetBuyingObject(StaticData.GetObjectType(sotId));
			}
			else
			{
				var bCountMax = buildings.Count(b => b.Level == b.MaxLevel);

				if (bCountMax != buildings[0].Type.SaleableInfo.Limit)
				{
					if (buildings.Count - bCountMax == 0)
					{
						building = user.Buying.GetBuyingObject(StaticData.GetObjectType(sotId));
					}
					else
					{
						var lvlMax = 0;
						// Example: with levels 2, 4 and 5 and 5 level infos, the 5 is skipped and
						// the 4 is picked. Ties keep the first one found, and because lvlMax
						// starts at 0, a level-0 building is never picked.
						foreach (var b in buildings.Where(b => b.Level != b.Type.BuildingInfo.LevelInfos.Length))
						{
							if (b.Level <= lvlMax) continue;

							building = b;
							lvlMax = b.Level;
						}
					}
				}
			}

			return building;
		}

		public static void CheckResourcesLosses(Model.Base.Gameplay.Common.Resources rewardResources, Action callbackCommand, bool showOkButton = true)
		{
			if (rewardResources == null)
			{
				callbackCommand();
				return;
			}
			// Each flag turns false only when its resource overflows; capacityOk then decides
			// whether the callback runs straight away or behind the popup.
			int? targetSlot = null;
			var moneyOk = true;
			var titaniteOk = true;
			var resOk = true;
			var capacityOk = true;
			UserRef<SceneObject> building = default(UserRef<SceneObject>);
			SceneObjectType sot = null;
			SceneObject sob = null;

			var resourcesWillLost = new Model.Base.Gameplay.Common.Resources();
			using (var user = AppModel.ReadUser())
			{
				if (rewardResources.Money > 0)
				{
					// Each resource that finds a building overwrites sob, so the building offered
					// comes from the last resource checked that overflows.
					sob = CalculateLosses(user, out resourcesWillLost.Money, user.Resources.ResourcesLimit.Money, user.Resources.Raw.Money,
						rewardResources.Money, out moneyOk);
					if (sob != null)
						building = UserRef.Make(user, sob);
				}

				if (rewardResources.Uranium > 0)
				{
					sob = CalculateLosses(user, out resourcesWillLost.Uranium, user.Resources.ResourcesLimit.Uranium, user.Resources.Raw.Uranium,
						rewardResources.Uranium, out resOk) ?? sob;
					if (sob != null)
						building = UserRef.Make(user, sob);
				}

				if (rewardResources.Titanite > 0)
				{
					sob = CalculateLosses(user, out resourcesWillLost.Titanite, user.Resources.ResourcesLimit.Titanite, user.Resources.Raw.Titanite,
						rewardResources.Titanite, out titaniteOk) ?? sob;
					if (sob != null)
						building = UserRef.Make(user, sob);
				}

				// Uses sob from the last check that found a building.
				if (!moneyOk || !titaniteOk || !resOk)
				{
					// The type is read here because the user context closes at the end of the
					// using block; it feeds the form opened for a level-0 object.
					capacityOk = false;
					if (sob != null)
						sot = building.Get(user).Type;
				}
			}

			// Without a building, the popup has no cancel and OK only runs the callback. With a
			// building, cancel opens the building form and the callback is not run.
			if (capacityOk)
				callbackCommand();
			else if (sob == null)
				AppViewModel.Popups.Open(PopupType.CapacityAlertPopup, new CapacityAlertPopupContext.State
				{
					ShowCancel = false,
					ShowOk = showOkButton,
					ResourcesWillLost = resourcesWillLost,
					SetChoice = value =>
					{
						if(value)
							callbackCommand();
					}
				});
			else
			{
				// A level-0 object is opened by its type and slot, and any other object by the
				// object itself.
				if (sob.Level == 0)
				{
					AppViewModel.Popups.Open(PopupType.CapacityAlertPopup, new CapacityAlertPopupContext.State
					{
						ShowCancel = true,
						ShowOk = showOkButton,
						ResourcesWillLost = resourcesWillLost,
						SetChoice = value =>
						{
							if (value)
								callbackCommand();
							else
								AppViewModel.Forms.Open(FormType.BuildingInfoForm,
									new BuildingInfoContext.State(sot, targetSlot));
						}
					});
				}
				else
				{
					AppViewModel.Popups.Open(PopupType.CapacityAlertPopup, new CapacityAlertPopupContext.State
					{
						ShowCancel = true,
						ShowOk = showOkButton,
						ResourcesWillLost = resourcesWillLost,
						SetChoice = value =>
						{
							if (value)
								callbackCommand();
							else
								AppViewModel.Forms.Open(FormType.BuildingInfoForm,
									new BuildingInfoContext.State(sob));
						}
					});
				}
			}
		}

		/// <summary>
		/// Losses are the limit minus current stock minus the reward. Only a shortfall triggers the
		/// lookup for BuildingIdBank.
		/// </summary>
		private static SceneObject CalculateLosses(UserReadContext user, out double losses, double limit,
			double rawValue, double rewardValue, out bool resourceCapacityEnough)
		{
			SceneObject sob = null;
			// Example: limit 100, raw 80, reward 30 gives -10, reported as 10 lost. When the
			// reward fits, losses are 0.
			losses = limit - rawValue - rewardValue;
			if (losses < 0)
				losses = Math.Abs(losses);
			else
				losses = 0;
			resourceCapacityEnough = limit - rawValue >= rewardValue;
			if (!resourceCapacityEnough)
				sob = CheckResourceStoreBuildings(user, BuildingTypeId.BuildingIdBank);
			return sob;
		}
	}
}
