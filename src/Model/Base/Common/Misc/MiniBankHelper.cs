/*
 * Static helpers that compare a resource cost with the current user's resources and open a dialog
 * showing the shortfall when the user cannot cover it. Both check methods read the user through a
 * disposable read context and compute the shortfall on a clone of the cost. They return whether
 * the cost can be subtracted from current holdings, and open the popup only when it cannot. The
 * two Show methods open their popups directly, with no check.
 */
using System;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.ViewModel.Base;

namespace Assets.Model.Base.Common.Misc
{
	internal static class MiniBankHelper
	{
		/// <summary>
		/// A null cost returns false and opens no popup.
		/// </summary>
		public static bool CheckAndShowMissingCrystalsPopup(this Resources cost)
		{
			if (cost == null)
			{
				return false;
			}
			using (UserReadContext user = AppModel.ReadUserOrUseCurrent())
			{
				Resources curr = user.Resources.Raw;
				Resources missingResources = cost.Clone().Substract(curr);
				bool hasEnaughtResourses = CheckIfEnoungResources(user, cost);
				if (!hasEnaughtResourses)
				{
					AppViewModel.Dialogs.ShowMissingCrystalsPopup(missingResources);
				}
				return hasEnaughtResourses;
			}
		}

		/// <summary>
		/// Same check as the crystals variant, but without a null guard and with a callback handed
		/// to the resources dialog.
		/// </summary>
		public static bool CheckAndShowMissingResourcesPopup(Resources cost, Action<Resources, Resources> callback)
		{
			using (UserReadContext user = AppModel.ReadUserOrUseCurrent())
			{
				Resources curr = user.Resources.Raw;
				Resources missingResources = cost.Clone().Substract(curr);
				bool hasEnaughtResourses = CheckIfEnoungResources(user, cost);
				if (!hasEnaughtResourses)
				{
					AppViewModel.Dialogs.ShowMissingResourcesPopup(missingResources, callback);
				}
				return hasEnaughtResourses;
			}
		}

		public static void ShowMissingItemsPopup(int cost, ItemTypeId itemType)
		{
			AppViewModel.Dialogs.ShowMissingItemsPopup(cost, itemType);
		}

		public static void ShowMissingResourcesPopup(Resources missingResources, Action<Resources, Resources> callback)
		{
			AppViewModel.Dialogs.ShowMissingResourcesPopup(missingResources, callback);
		}

		private static bool CheckIfEnoungResources(UserReadContext user, Resources cost)
		{
			return user.Resources.Raw.CanSubstract(cost);
		}

		/// <summary>
		/// Keeps GoldMoney, Money, Uranium and Titanite from cost minus holdings, each floored at
		/// zero, and passes zero for the last three constructor arguments. For example, a cost of
		/// 100 Money gives 70 when 30 is held, and 0 when 150 is held.
		/// </summary>
		private static Resources GetMissedResources(Resources curr, Resources cost)
		{
			Resources result = cost.Clone();
			Resources value = result.Substract(curr.Clone());
			return new Resources((!(value.GoldMoney <= 0.0)) ? value.GoldMoney : 0.0, (!(value.Money <= 0.0)) ? value.Money : 0.0, (!(value.Uranium <= 0.0)) ? value.Uranium : 0.0, (!(value.Titanite <= 0.0)) ? value.Titanite : 0.0, 0.0, 0.0, 0.0);
		}
	}
}
