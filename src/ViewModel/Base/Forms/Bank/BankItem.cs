using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Model.Base;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Payments;
using Assets.Model.Base.Gameplay.Quests;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Stats;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.Depository;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Popups;

namespace Assets.ViewModel.Base.Forms.Bank
{
	/// <summary>
	/// View model for one store entry, filled either from a plain product or from a quest discount
	/// offer; the two Set overloads are alternatives, not steps.
	/// </summary>
	public class BankItem : RefreshableContext, ISettableContext<IapProduct>
	{
		static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Caps how many bundled items get an ItemContext; the rest are only counted in
		/// MoreItemsLabel.
		/// </summary>
		const int ItemsCountToShow = 15;

		DateTime? _timeDeadline;
		QuestDepositDiscount _discount;
		int _questWeight;
		Dictionary<ItemType, int> _chosenItems = new Dictionary<ItemType, int>();

		public readonly IntProperty Tier = new IntProperty();
		public readonly StringProperty UrlCrystalIcon = new StringProperty();
		public readonly LongProperty Amount = new LongProperty();
		public readonly StringProperty Price = new StringProperty();
		public readonly StringProperty OfferTitle = new StringProperty();
		public readonly DoubleProperty Timer = new DoubleProperty();
		public readonly StringProperty NewAmount = new StringProperty();
		public readonly StringProperty OldAmount = new StringProperty();
		public readonly StringProperty NewPrice = new StringProperty();
		public readonly StringProperty OldPrice = new StringProperty();
		public readonly StringProperty SaleLabel = new StringProperty();
		public readonly StringProperty ExtraLabel = new StringProperty();
		public readonly BoolProperty ShowOldAmount = new BoolProperty();
		public readonly BoolProperty ShowOldPrice = new BoolProperty();

		public readonly StringProperty Title = new StringProperty();
		public readonly BoolProperty ShowTimer = new BoolProperty();
		public readonly BoolProperty ShowMoreItemsLabel = new BoolProperty();
		public readonly StringProperty MoreItemsLabel = new StringProperty();

		public readonly Collection<ItemContext> Items = new Collection<ItemContext>();

		public Dictionary<ItemType, int> ChosenItems { get { return _chosenItems; } }

		public IapProduct Product { get; private set; }
		/// <summary>
		/// Callers get an empty string instead of null, but Product itself must already be set or
		/// this throws.
		/// </summary>
		public string ProductId { get { return Product.ProductId ?? string.Empty; } }
		public int ProductWeight { get { return Product.Weight; } }
		public int QuestWeight { get { return _questWeight; } }

		public void Set(IapProduct product)
		{
			if (product == null)
			{
				return;
			}

			Product = product;

			Amount.Set(product.GoldMoney);
			// Tier is shown zero-based, so PurchaseTier 1 becomes tier 0.
			Tier.Set(Product.PurchaseTier - 1);

			if (!string.IsNullOrEmpty(product.Price))
			{
				Price.Set(product.Price);
			}
			else
			{
				// Fallback when the store gave no localized price, e.g. Amount 4.99 shows as "4.99
				// USD".
				Price.Set(string.Format("{0} USD", product.Amount));
			}

			// The indexer throws if the product id has no title entry.
			OfferTitle.Set(StaticData.Current.IapTitles[product.ProductId]);
		}

		/// <summary>
		/// Returns false when the offer can't be shown, so the caller can drop this entry; Product
		/// may already be replaced by then.
		/// </summary>
		public bool Set(DiscountQuestData discountData, int attempts)
		{
			if (discountData == null || discountData.DepositDiscount == null)
			{
				return false;
			}

			_discount = discountData.DepositDiscount;
			_questWeight = discountData.Weight;

			// The discounted product is matched by exact ordinal id, the regular one by payment
			// bundle.
			var productNew = AppModel.Payments.Products.FirstOrDefault(p => string.Compare(p.ProductId, _discount.ProductId, StringComparison.Ordinal) == 0);
			var productOld = AppModel.Payments.Products.FirstOrDefault(p => p.PaymentBundleId == _discount.PaymentBundleId);

			if (productNew == null)
			{
				return false;
			}
			Product = productNew;

			if (discountData.TimeDeadline.HasValue)
			{
				_timeDeadline = discountData.TimeDeadline;
				var timeElapsed = _timeDeadline.Value - AppModel.ServerTime.UtcNow;

				// An already passed deadline leaves Timer unset rather than showing a negative
				// countdown.
				if (timeElapsed.TotalSeconds >= 0)
				{
					Timer.Set(timeElapsed.TotalSeconds);
				}
			}
			if (!string.IsNullOrEmpty(discountData.Icon2))
			{
				UrlCrystalIcon.Set(discountData.Icon2);
			}

			switch (_discount.KindId)
			{
				case DiscountKindId.CrystalsDiscount:
					{
						// Unlike the money case, this reads Bonuses without a null check, so a
						// crystals discount needs bonuses present.
						NewAmount.Set(productNew.GoldMoney + discountData.Bonuses.Resources.GoldMoney);
						OldAmount.Set(productNew.GoldMoney);
						NewPrice.Set(productNew.Price);
						// Crystal discounts add a percentage ("+20%"), money discounts subtract
						// one ("-20%").
						SaleLabel.Set("SALE\n+" + discountData.DepositDiscount.DiscountPercent + "%");

						ShowOldAmount.Set(true);
						ShowOldPrice.Set(false);
						break;
					}
				case DiscountKindId.MoneyDiscount:
					{
						// Without a regular product the old price can only come from a fake one;
						// otherwise there is nothing to strike through.
						if (productOld == null && !_discount.IsOldPriceFake)
						{
							return false;
						}

						var goldMoney = productNew.GoldMoney;

						if (discountData.Bonuses != null)
						{
							goldMoney += discountData.Bonuses.Resources.GoldMoney;
						}

						NewAmount.Set(goldMoney);
						NewPrice.Set(!string.IsNullOrEmpty(productNew.Price) ? productNew.Price : string.Format("{0} USD", productNew.Amount));
						OldPrice.Set(_discount.GetOldPrice(productNew, productOld));
						SaleLabel.Set("SALE\n-" + discountData.DepositDiscount.DiscountPercent + "%");

						ShowOldAmount.Set(false);
						ShowOldPrice.Set(true);
						break;
					}
				case DiscountKindId.ItemsDiscount:
					{
						ShowTimer.Set(discountData.TimeDeadline != null);

						// A quest icon takes the place of the tier art, so the tier is only set
						// when there is no icon.
						if (string.IsNullOrEmpty(discountData.Icon2))
						{
							Tier.Set(productNew.PurchaseTier - 1);
						}
						Amount.Set(productNew.GoldMoney);

						if (!string.IsNullOrEmpty(productNew.Price))
						{
							Price.Set(productNew.Price);
						}
						else
						{
							Price.Set(string.Format("{0} USD", productNew.Amount));
						}

						if (discountData.DiscountBonusPercents != null)
						{
							SaleLabel.Set("SALE\n+" + discountData.DiscountBonusPercents + "%");
							ExtraLabel.Set(Localizer.Instance.Localize("forms-formBank_promo_quest_text", discountData.DiscountBonusPercents.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)));
						}

						Title.Set(discountData.Name);

						// Replaces the dictionary instead of filling it, so ChosenItems always
						// reflects the latest offer.
						_chosenItems = ItemsHelper.GetItemTypeToCountMapping(discountData.Bonuses);
						ShowMoreItemsLabel.Set(_chosenItems.Count > ItemsCountToShow);
						// Goes negative when there are fewer items than the cap; only
						// ShowMoreItemsLabel keeps it hidden.
						MoreItemsLabel.Set(Localizer.Instance.Localize("forms-formBank_more_items", _chosenItems.Count - ItemsCountToShow));

						foreach (var item in _chosenItems)
						{
							var itemContext = new ItemContext();
							itemContext.Set(item.Key, item.Value, isShort: true, selectable: false, onClick: null);
							Items.Add(itemContext);

							// Checked after adding, so at most ItemsCountToShow items are listed;
							// 20 items show 15 plus "5 more".
							if (Items.Count == ItemsCountToShow)
							{
								break;
							}
						}

						break;
					}

				default:
					return false;
			}

			return true;

		}

		protected override void Subscribe(UserReadContext user)
		{
			Subscriber.EnableOnNormalized(user);
		}

		protected override void RefreshOnNormalized(UserReadContext user)
		{
			// Only discount offers with a deadline need ticking.
			if (_timeDeadline == null)
			{
				return;
			}

			var timeElapsed = _timeDeadline.Value - AppModel.ServerTime.UtcNow;

			if (timeElapsed.TotalSeconds >= 0)
			{
				Timer.Set(timeElapsed.TotalSeconds);
			}
			else
			{
				// Once the deadline passes the last positive value stays and refreshes stop.
				Subscriber.DisableOnNormalized();
			}
		}

		public void OnClickBuy()
		{
			if (Product == null)
			{
				return;
			}

			// The first callback reports the purchase result, the second runs when the purchase
			// can't start.
			AppModel.Payments.TryPurchaseItem(Product,
				(success, granted) =>
				{
					if (!success)
					{
						// The granted flag only picks which error message to show.
						var message = granted ? Localizer.Instance.Localize("forms-settings-profile-googlePlayServiceLoginError") : Localizer.Instance.Localize("forms-settings-profile-googlePlayServiceNotGranted");
						AppViewModel.Dialogs.OpenMessageBox(message, DialogResult.Ok);
					}
				},
				() =>
				{
					// A purchase already in progress is only a notification; other failures offer
					// a support dialog.
					if (AppModel.Payments.IsBusy)
					{
						AppModel.Notifications.Push("error_request_not_processed_text", NotificationGroupId.ServerError);
					}
					else
					{
						AppViewModel.Dialogs.OpenMessageBox(
							Localizer.Instance.Localize("forms-formBank-temporarily_unavailable"),
							new[]
							{
								new ButtonContext.AlertButtonData { Type = DialogResult.Continue },
								new ButtonContext.AlertButtonData { Type = DialogResult.Support }
							},
							result =>
							{
								if (result == DialogResult.Support)
								{
									AppViewModel.KayakoSupport.OpenSupportForm();
								}
							});
					}
				});
		}

		public void OnDetailsClick()
		{
			AppViewModel.Alerts.Open(
				PopupType.BankItemPackDetailsPopup, new BankItemPackDetailsContext.State
				{
					Item = this
				});
		}
	}
}
