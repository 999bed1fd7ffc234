/*
 * Backs one row of a hero item popup: the static item's gold cost, icon, descriptions and how many
 * the user owns, plus use and buy-and-use actions. Set stores the item id and callbacks, falling
 * back to built-in handlers that check the item may be used, run ActivateItemCmd or BuyItemCmd,
 * and re-read the user to refresh the row on success. An optional condition per action receives
 * the callback and decides whether to call it.
 */
namespace Assets.ViewModel.Base.Popups
{
	using System;
	using Assets.Model.Base.Gameplay;
	using Assets.Model.Base.Gameplay.Items.Commands;
	using Assets.Model.Base.Gameplay.Items.Data;
	using Assets.Model.Base.Gameplay.Static;
	using Assets.Model.Base.Network.GameServer;
	using Assets.ViewModel.Base.Common.Contextes;
	using Assets.ViewModel.Base.Common.Contextes.Core;
	using Assets.Model.Base.Common.Localization;

	public class HeroBuyOrUseEnergyOrExperienceItemContext : SimpleContext
	{
		public readonly IntProperty ItemsCount = new IntProperty();
		public readonly IntProperty ItemCost = new IntProperty();
		public readonly StringProperty AmountText = new StringProperty();
		public readonly StringProperty DescriptionText = new StringProperty();
		public readonly StringProperty StackDescription = new StringProperty();
		public readonly StringProperty ItemIconUrl = new StringProperty();

		private int _itemId;

		private Action _useCallback;
		private Action _buyAndUseCallback;
		/// <summary>
		/// A condition gets the action to run and may call it at once, after a confirmation, or not
		/// at all.
		/// </summary>
		private Action<Action> _useCallbackCondition;
		private Action<Action> _buyAndUseCallbackCondition;

		public HeroBuyOrUseEnergyOrExperienceItemContext()
		{
		}

		public void Set(UserReadContext user, int itemId, Action useCallback = null, Action buyAndUseCallback = null, 
		    Action<Action> useCallbackCondition = null, Action<Action> buyAndUseCallbackCondition = null)
		                                                                                          
		{
			_itemId = itemId;
			_useCallback = useCallback ?? UseCallbackDefaultHandler;
			_buyAndUseCallback = buyAndUseCallback ?? BuyAndUseDefaultHandler;
			_useCallbackCondition = useCallbackCondition;
			_buyAndUseCallbackCondition = buyAndUseCallbackCondition;
			RefreshValues(user);
		}

		/// <summary>
		/// Returns without touching any property when the id is not in the static items list, so
		/// the row keeps its earlier values; a user who owns none of the item gets a count of 0.
		/// </summary>
		private void RefreshValues(UserReadContext user)
		{
			var item = StaticData.Current.ItemsData.Items.Find(currentItem => currentItem.Id == _itemId);
			if (item == null)
			{
				return;
			}

			var userItem = user.Items.Items.Find(userItem1 => userItem1.Id == item.Id);
			ItemsCount.Set(userItem != null ? userItem.Count : 0);
			ItemCost.Set((int)item.SaleableInfo.Price.GoldMoney);
			AmountText.Set(Localization.Get("forms-formItems_itemsCount"));
			DescriptionText.Set(item.GraphicsInfo.Description);
			ItemIconUrl.Set(item.GraphicsInfo.IconUrl);
			StackDescription.Set(item.GraphicsInfo.CapacityDescription);
		}

		/// <summary>
		/// Opens its own read context, because it is called from command results after the caller's
		/// context has been disposed.
		/// </summary>
		private void RefreshValues()
		{
			using (var user = Assets.Model.Base.AppModel.ReadUser())
			{
				RefreshValues(user);
			}
		}

		public void OnUseItem()
		{
			if (_useCallbackCondition == null)
			{
				_useCallback();
			}
			else
			{
				_useCallbackCondition(_useCallback);
			}
		}

		public void OnBuyAndUseItem()
		{
			if (_buyAndUseCallbackCondition == null)
			{
				_buyAndUseCallback();
			}
			else
			{
				_buyAndUseCallbackCondition(_buyAndUseCallback);
			}
		}

		/// <summary>
		/// The read context is disposed before the command is built, and a successful activation
		/// re-reads the user to update the count.
		/// </summary>
		private void UseCallbackDefaultHandler()
		{
			using(var user = Assets.Model.Base.AppModel.ReadUser())
			{
				if (!VerifyUsage(user, _itemId))
				{
					return;
				}
			}

			new ActivateItemCmd(_itemId)
				.IfOk(cmd => RefreshValues())
				.Execute();
		}

		private void BuyAndUseDefaultHandler()
		{
			using(var user = Assets.Model.Base.AppModel.ReadUser())
			{
				if (!VerifyUsage(user, _itemId))
				{
					return;
				}

				var itemType = StaticData.Current.ItemsData.GetItemType(_itemId);
				var buyPrice = itemType.SaleableInfo.Price;
				// On a shortfall the popup gets the difference that Resources.Substract computes
				// from the price and the current raw resources, and no purchase is sent.
				if (!user.Resources.IsEnough(buyPrice))
				{
					AppViewModel.Dialogs.ShowMissingCrystalsPopup(Model.Base.Gameplay.Common.Resources.Substract(buyPrice, user.Resources.Raw));
					return;
				}
			}

			new BuyItemCmd(_itemId, true, true)
				.IfOk(cmd => RefreshValues())
				.Execute();
		}

		/// <summary>
		/// Returns false for an unknown item id; HeroSkillReset items pass only while the hero is
		/// Idle or InBunker and otherwise push a notification first; every other kind passes.
		/// </summary>
		private static bool VerifyUsage(UserReadContext user, int itemId)
		{
			var itemInfo = StaticData.Current.ItemsData.GetItemType(itemId);
			if (itemInfo == null)
			{
				return false;
			}

			switch (itemInfo.KindId)
			{
				case ItemKindId.HeroSkillReset:
					var canDoAction = user.Hero.State == Model.Base.Gameplay.Hero.Data.HeroState.Idle ||
				                      user.Hero.State == Model.Base.Gameplay.Hero.Data.HeroState.InBunker;
					if (!canDoAction)
					{
						Assets.Model.Base.AppModel.Notifications.Push("notification-heroForm_cantDoActionOutOfSector", Model.Base.Gameplay.Users.Data.NotificationGroupId.ItemsUse);
					}
					return canDoAction;
			}

			return true;
		}
	}
}
