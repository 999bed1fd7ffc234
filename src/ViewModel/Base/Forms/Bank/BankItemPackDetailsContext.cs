/*
 * Popup view model listing the contents of an items-discount bank offer, built from the BankItem
 * passed in its state. Set splits the item's ChosenItems into a featured first entry and a list of
 * the rest, and copies the price, tier and icon. While enabled, it listens for successful
 * purchases and closes itself. Its buy button forwards to the same BankItem.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Dependencies.Payments;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.Depository;
using UnityEngine;

namespace Assets.ViewModel.Base.Forms.Bank
{
	public class BankItemPackDetailsContext : PopupContext<BankItemPackDetailsContext.State>
	{
		public class State
		{
			public BankItem Item;
		}

		public readonly StringProperty DetailsPopupHeaderText = new StringProperty();
		public readonly Collection<BankDetailsContext> DetailsItems = new Collection<BankDetailsContext>();
		public readonly StringProperty FirstItemDescription = new StringProperty();
		public readonly StringProperty SecondItemDescription = new StringProperty();
		public readonly ItemContext SecondItemEntity = new ItemContext();
		public readonly StringProperty PriceLabel = new StringProperty();
		public readonly IntProperty Tier = new IntProperty();
		public readonly StringProperty UrlCrystalIcon = new StringProperty();

		/// <summary>
		/// Needs at least one ChosenItems entry, since First throws on an empty dictionary; an
		/// offer filled only by Set(IapProduct) leaves that map empty.
		/// </summary>
		protected override void Set()
		{
			if (CurrentState.Item == null)
			{
				return;
			}

			var item = CurrentState.Item;

			FirstItemDescription.Set(item.Product.GoldMoney.ToString());
			SecondItemDescription.Set(item.ChosenItems.First().Key.GraphicsInfo.Name);
			SecondItemEntity.Set(item.ChosenItems.First().Key, item.ChosenItems.First().Value);
			DetailsPopupHeaderText.Set(item.Title.Value);
			PriceLabel.Set(!string.IsNullOrEmpty(item.Product.Price) ? item.Product.Price : string.Format("{0} USD", item.Product.Amount));
			Tier.Set(item.Tier);
			UrlCrystalIcon.Set(item.UrlCrystalIcon);

			// Every entry except the first, which is already shown as SecondItemEntity, becomes a
			// details row.
			foreach (KeyValuePair<ItemType, int> chosenItem in item.ChosenItems)
			{
				var itemType = item.ChosenItems.First().Key;
				if (itemType == chosenItem.Key)
				{
					continue;
				}

				var context = new BankDetailsContext();
				context.Set(chosenItem);
				DetailsItems.Add(context);
			}
		}

		/// <summary>
		/// Pairs with the removal in OnDisabled, so a disabled popup stops reacting to purchases.
		/// </summary>
		protected override void OnEnabled()
		{
			if (PaymentsPlugin.Receiver != null)
			{
				PaymentsPlugin.Receiver.OnPurchasesSuccessEvent += OnPurchasesSuccessEvent;
			}
		}

		protected override void OnDisabled()
		{
			if (PaymentsPlugin.Receiver != null && PaymentsPlugin.Receiver.OnPurchasesSuccessEvent != null)
			{
				PaymentsPlugin.Receiver.OnPurchasesSuccessEvent -= OnPurchasesSuccessEvent;
			}
		}

		public void ClosePopup()
		{
			Close(false);
		}

		/// <summary>
		/// Any successful purchase closes the popup, not only one for this item's product.
		/// </summary>
		void OnPurchasesSuccessEvent(System.Collections.Generic.List<Purchase> purchases)
		{
			ClosePopup();
		}

		public void OnBuyButtonClick()
		{
			CurrentState.Item.OnClickBuy();
		}
	}
}
