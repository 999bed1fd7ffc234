/*
 * Black market slot for a single item. Set resolves the item type and records whether it exists.
 * Refresh, triggered by daily event changes, reads the shop price and shows its gold component.
 * OnBuyClicked checks crystals through the mini-bank helper before sending the buy command.
 */
using Assets.Model.Base;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Items.Commands;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.Depository;

namespace Assets.ViewModel.Base.Forms.BlackMarket
{
	public class BMItemContext : RefreshableContext
	{
		private int _itemId;
		private Resources _itemPrice;

		public readonly ItemContext Item = new ItemContext();
		public readonly BoolProperty HasContent = new BoolProperty();
		public readonly IntProperty Price = new IntProperty();

		public BMItemContext()
		{
		}

		public void Set(int itemId)
		{
			this._itemId = itemId;
			
			ItemType itemType = StaticData.Current.GetItemType(this._itemId);
			HasContent.Set(itemType != null);
			// Item is filled only when the type was found; otherwise it keeps whatever it held
			// before.
			if (HasContent.Value)
			{
				Item.Set(itemType, 1);
			}
		}
		
		protected override void Subscribe(UserReadContext user)
		{
			Subscriber.Enable(AppModel.DailyEvents.OnDailyEventsChanged);
		}
		
		protected override void Refresh(UserReadContext user)
		{
			if (!HasContent.Value) return;
			
			_itemPrice = user.Shop.GetItemPrice(StaticData.Current.GetItemType(_itemId));
			// Only the GoldMoney component of the price is shown, cast to int.
			Price.Set((int)_itemPrice.GoldMoney);
		}

		private void OnBuyClicked()
		{
			if (!HasContent.Value) return;
			
			// Stops here whenever the helper reports false.
			if (!MiniBankHelper.CheckAndShowMissingCrystalsPopup(_itemPrice)) return;
			
			BuyItemCmd cmd = new BuyItemCmd(_itemId, false, true);
			cmd.Execute();
		}
	}
}
