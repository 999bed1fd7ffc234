/*
 * Abstract base for discount offer view models that are built from a deposit discount quest. Set
 * resolves the quest, its discount and the two products, fills the shared title and timer, then
 * hands the subclass-specific fields to DoSet. Each lookup failure logs an error and returns
 * false, and callers use that to drop the entry. The buy handler purchases the product that Set
 * resolved.
 */
using System;
using Assets.Model.Base;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Payments;
using Assets.Model.Base.Gameplay.Quests;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Common.Misc;

namespace Assets.ViewModel.Base.Forms.Bank
{
    public abstract class BankItemComplex:SimpleContext
    {
        #region logger

        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        public readonly IntProperty Tier = new IntProperty();
        public readonly StringProperty Title = new StringProperty();
        public readonly StringProperty NewPrice = new StringProperty();
        public readonly StringProperty OldPrice = new StringProperty();
        public readonly IntProperty NewAmount = new IntProperty();
        public readonly IntProperty OldAmount = new IntProperty();
        public readonly StringProperty SaleLabel = new StringProperty();
        public readonly DoubleProperty Timer = new DoubleProperty();

        public readonly StringProperty UrlCrystalIcon = new StringProperty();

        public readonly BoolProperty ShowOldAmount = new BoolProperty();
        public readonly BoolProperty ShowOldPrice = new BoolProperty();

        public int QuestId { get; protected set; }

        public Assets.Model.Base.Gameplay.Payments.IapProduct Product { get; private set; }

        public int QuestWeight { get; protected set; }

        public QuestDepositDiscount Discount { get; protected set; }

        public DiscountQuestData DiscountQuest { get; protected set; }

        protected Nullable<DateTime> TimeDeadline;

        /// <summary>
        /// QuestId is assigned before any check, so a failed call still leaves it at the requested
        /// id. DiscountQuest and Discount are stored before the product lookup, so a missing
        /// product leaves them filled while Product keeps its old value.
        /// </summary>
        public bool Set(UserReadContext user, int questId)
        {
            QuestId = questId;
            DiscountQuestData quest = user.Quests.GetDepositDiscountQuest(questId);

            if (quest == null)
            {
                Log.ErrorFormat("Couldn't get deposit discount quest with id {0}.", questId);
                return false;
            }

            QuestDepositDiscount discount = quest.DepositDiscount;

            if (discount == null)
            {
                Log.ErrorFormat("DiscountQuestData doesn'n have DepositDiscount entity in it. Quest id: {0}.", questId);
                return false;
            }

            DiscountQuest = quest;
            Discount = discount;
            QuestWeight = quest.Weight;
            IapProduct product = PurchaseHelper.FindProduct(Discount.ProductId);
            // The payment bundle is not null-checked, so it can reach DoSet as a null oldProduct.
            IapProduct paymentBundle = PurchaseHelper.FindProduct(Discount.PaymentBundleId);

            if (product == null)
            {
                Log.ErrorFormat("Couldn't find IapProduct with ProductId = {0}.", discount.ProductId);
                return false;
            }

            Product = product;
            Title.Set(quest.Name);

            // The timer is set only while the deadline is not in the past. A deadline 90 seconds
            // ahead of server time gives Timer 90, while an expired deadline leaves Timer at its
            // previous value.
            if (quest.TimeDeadline != null)
            {
                TimeDeadline = quest.TimeDeadline;
                TimeSpan timeLeft = TimeDeadline.Value - AppModel.ServerTime.UtcNow;

                if (timeLeft.TotalSeconds >= 0)
                {
                    Timer.Set(timeLeft.TotalSeconds);
                }
            }

            return DoSet(user, quest, paymentBundle, product);
        }

        /// <summary>
        /// Its return value becomes the return value of Set, so a subclass can still reject an
        /// offer after all lookups have succeeded.
        /// </summary>
        protected abstract bool DoSet(UserReadContext user, DiscountQuestData discountData, IapProduct oldProduct, IapProduct newProduct);

        /// <summary>
        /// Product is only assigned once Set has found the discount's product, so before that this
        /// passes whatever Product currently holds.
        /// </summary>
        public void OnBuyButtonClick()
        {
            PurchaseHelper.TryPurchase(Product);
        }
    }
}
