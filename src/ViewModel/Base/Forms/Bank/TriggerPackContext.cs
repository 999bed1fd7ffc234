/*
 * Fills the view model of a trigger promotion pack from its quest and deposit discount: headers,
 * crystal totals, price, pictures, item slots and the time remaining. Set does nothing beyond
 * storing the id when the quest or discount is missing or the discount is not a trigger. It marks
 * the promotion as read on first show. The stored product id and quest id are later used by the
 * buy and details handlers.
 */
using System;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Payments;
using Assets.Model.Base.Gameplay.Quests;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Plugins.Runtime.Library.Extensions;
using Assets.ViewModel.Base.Common;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Common.Misc;

namespace Assets.ViewModel.Base.Forms.Bank
{
    public class TriggerPackContext : SimpleContext
    {
        public int TriggerQuestId { get; private set; }

        public readonly StringProperty PopupHeader = new StringProperty();
        public readonly StringProperty ContentHeader = new StringProperty();

        public readonly IntProperty CrystalsAmount = new IntProperty();
        public readonly IntProperty CrystalsEquivalent = new IntProperty();
        public readonly DoubleProperty TimeLeft = new DoubleProperty();
        public readonly StringProperty Price = new StringProperty();

        public readonly StringProperty LeftBackgroundUrl = new StringProperty();
        public readonly StringProperty RightBackgroundUrl = new StringProperty();
        public readonly DetailedItemContext FirstItem = new DetailedItemContext();
        public readonly DetailedItemContext SecondItem = new DetailedItemContext();
        public readonly Collection<DetailedItemContext> OtherItems = new Collection<DetailedItemContext>();
        public readonly BoolProperty HasItems = new BoolProperty();

        /// <summary>
        /// The first two prize items go to FirstItem and SecondItem; the rest go to OtherItems.
        /// </summary>
        private const int PrimaryItemsCount = 2;

        private string _productId;
        private DateTime _deadline;

        public void Set(UserReadContext user, int triggerQuestId, int secondaryItemsCount = -1)
        {
            TriggerQuestId = triggerQuestId;

            Quest quest = user.Quests[TriggerQuestId];
            DiscountQuestData discountData = user.Quests.GetDepositDiscountQuest(TriggerQuestId);

            // TriggerQuestId is already updated at this point, but the other properties keep their
            // previous values on an early return.
            if (quest == null || discountData == null || !discountData.DepositDiscount.IsTrigger) return;

            TryMarkAsShown(discountData);

            _productId = discountData.DepositDiscount.ProductId;
            // A missing deadline becomes DateTime.MinValue, which CalculateDeadline turns into
            // zero seconds left.
            _deadline = discountData.TimeDeadline.HasValue
                ? discountData.TimeDeadline.Value
                : DateTime.MinValue;

            SetItems(discountData, secondaryItemsCount);
            SetLabels(quest, discountData);
            SetPictures(quest);
            CalculateDeadline();
        }

        /// <summary>
        /// Opens and disposes a user read context around Set, for callers that do not already hold
        /// one.
        /// </summary>
        public void SetWithOpeningUserReadContext(int triggerQuestId, int secondaryItemsCount = -1)
        {
            using (UserReadContext user = AppModel.ReadUser())
            {
                Set(user, triggerQuestId, secondaryItemsCount);
            }
        }

        private void CalculateDeadline()
        {
            TimeSpan timeLeft = _deadline - AppModel.ServerTime.UtcNow;
            // Negative spans are clamped to 0, so an expired offer shows 0 rather than a negative
            // time.
            double totalSeconds = timeLeft.TotalSeconds >= 0 ? timeLeft.TotalSeconds : 0;
            TimeLeft.Set(totalSeconds);
        }

        private void SetLabels(Quest quest, DiscountQuestData discountData)
        {
            PopupHeader.Set(quest.Name);
            ContentHeader.Set(quest.CallToActionText);

            // The price comes from the discount's ProductId, while the crystal amount in
            // GetGoldMoneyAmount uses PaymentBundleId.
            IapProduct iapProductInfo = AppModel.Payments.FindIapProduct(discountData.DepositDiscount.ProductId);
            CrystalsAmount.Set((int)GetGoldMoneyAmount(discountData));
            CrystalsEquivalent.Set(discountData.DepositDiscount.CrystalsEquivalent);
            if(iapProductInfo != null)
            {
                // The store's price string is preferred; without one, the amount is formatted as,
                // for example, "4.99 USD".
                Price.Set(!string.IsNullOrEmpty(iapProductInfo.Price)
                    ? iapProductInfo.Price
                    : string.Format("{0} USD", iapProductInfo.Amount));
            }
        }

        private void SetPictures(Quest quest)
        {
            LeftBackgroundUrl.Set(quest.PictureUrl);
            RightBackgroundUrl.Set(quest.PictureUrl2);
        }

        private void SetItems(DiscountQuestData discountData, int secondaryItemsToShowCount)
        {
            UserPromotionOffer offer = discountData.DepositDiscount.PromotionOffer;
            // Item slots are shown only when the merged prize has at least two items; otherwise
            // the item properties keep their earlier values.
            HasItems.Set(offer.Prize.MergedPrize.Items != null && offer.Prize.MergedPrize.Items.Count >= 2);

            if (!HasItems) return;

            var primaryItems = offer.Prize.MergedPrize.Items.First();
            var secondaryItem = offer.Prize.MergedPrize.Items.Skip(1).First();

            FirstItem.Set(primaryItems.Key, primaryItems.Value);
            SecondItem.Set(secondaryItem.Key, secondaryItem.Value);

            OtherItems.Clear();
            var otherItems = offer.Prize.MergedPrize.Items.Skip(PrimaryItemsCount).Select(
                pair => new DetailedItemContext().Set(pair.Key, pair.Value)).ToList();

            if (otherItems.IsEmpty()) return;

            // A positive count shows that many extra items, a negative count (the default -1)
            // shows all of them, and 0 shows none. For example, 5 prize items with a count of 2
            // fill OtherItems with the third and fourth.
            if (secondaryItemsToShowCount > 0)
            {
                OtherItems.AddRange(otherItems.Take(secondaryItemsToShowCount));
            }
            else if (secondaryItemsToShowCount < 0)
            {
                OtherItems.AddRange(otherItems);
            }
        }

        private static void TryMarkAsShown(DiscountQuestData discountData)
        {
            // The read command runs only when the offer is not yet in the IsRead state.
            if (discountData.DepositDiscount.PromotionOffer.State != TriggerPromotionStateId.IsRead)
            {
                new MarkTriggerPromotionReadCmd(discountData.DepositDiscount.PromotionOffer).Execute();
            }
        }

        /// <summary>
        /// The product's crystals plus the promotion's bonus crystals, either counting as 0 when
        /// absent. For example, 1000 and 200 give 1200.
        /// </summary>
        private static long GetGoldMoneyAmount(DiscountQuestData discountData)
        {
            IapProduct depositProductInfo = AppModel.Payments.FindIapProduct(discountData.DepositDiscount.PaymentBundleId);
            Model.Base.Gameplay.Common.Resources bonus = discountData.DepositDiscount.PromotionOffer.GetResources();

            long productGoldAmount = depositProductInfo != null ? depositProductInfo.GoldMoney : 0;
            long bonusAmount = bonus != null ? (long) bonus.GoldMoney : 0;

            return productGoldAmount + bonusAmount;
        }

        #region Не красиво

        public void OnBuyButtonClick()
        {
            // _productId is set only by a Set call that passed the trigger checks.
            PurchaseHelper.TryPurchase(_productId);
        }

        public void OnShowDetailsClick()
        {
            AppViewModel.Alerts.Open(
                PopupType.TriggerPackBankItemDetailsPopup,
                new TriggerPackPopupContext.State { TriggerQuestId = TriggerQuestId }
            );
        }

        #endregion
    }
}
