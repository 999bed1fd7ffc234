/*
 * Builds the view model for the bank form: lists of discount offers, item packs, a trigger pack
 * and plain store products. Refresh copies the visible products sorted by weight and removes every
 * product claimed by a deposit discount quest. It then marks unread discount quests as read, drops
 * trigger discounts and splits the rest by graphics and kind into three collections. Trigger pack
 * state is set on each refresh and again whenever the trigger manager reports a shown offer, but
 * only between OnEnabled and OnDisabled. IsCanBeShown is a static check meant to be called before
 * opening the form.
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Payments;
using Assets.Model.Base.Gameplay.Quests;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Stats;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Common.Misc;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.Popups;

namespace Assets.ViewModel.Base.Forms.Bank
{
    public class BankContext : FormContext<BankContext>
    {
        /// <summary>
        /// Passed to TriggerPack.Set as its third argument whenever a read trigger quest is found.
        /// </summary>
        private const int TriggerItemsCount = 4;
        public readonly TriggerPackContext TriggerPack = new TriggerPackContext();
        public readonly BoolProperty IsTriggerPackActive = new BoolProperty();

        public readonly Collection<BankItemSpecialOffer> SpecialOffers = new Collection<BankItemSpecialOffer>();
        public readonly Collection<BankItemsPackContext> SpecialItemOffers = new Collection<BankItemsPackContext>();
        public readonly Collection<BankItemsPackContext> ItemPacks = new Collection<BankItemsPackContext>();

        public readonly Collection<BankItemSimple> SimpleOffers = new Collection<BankItemSimple>();

        public BankContext()
        { }

        /// <summary>
        /// Returns false when the bank form is already the current form, and true when at least one
        /// visible product exists. Otherwise it shows a "not available" message box as a side
        /// effect and returns false.
        /// </summary>
        public static bool IsCanBeShown()
        {
            IFormState currentForm = AppViewModel.Forms.CurrentForm;

            if (currentForm != null && currentForm.Type == FormType.BankFormTDR)
            {
                return false;
            }

            var products = AppModel.Payments.VisibleProducts;

            if (products != null && products.AotCount() > 0)
            {
                return true;
            }

            AppViewModel.Dialogs.OpenMessageBox(Localization.Get("forms-bank-notAvailable"), DialogResult.Ok);

            return false;
        }

        /// <summary>
        /// Paired with OnDisabled so the handler is attached only while the form is enabled, and a
        /// disabled form is not updated by trigger offers.
        /// </summary>
        protected override void OnEnabled()
        {
            AppViewModel.SceneManager.UiSceneContext.TriggerManager.OnTriggerOfferShown += OnTriggerOfferShown;
        }

        protected override void OnDisabled()
        {
            AppViewModel.SceneManager.UiSceneContext.TriggerManager.OnTriggerOfferShown -= OnTriggerOfferShown;
        }

        protected override void Initialize(UserReadContext user)
        {
            TitleText.SetLocalizedValue("forms-formBank_bank");
        }

        /// <summary>
        /// Registers quest state changes and payment product changes with this form's Subscriber.
        /// </summary>
        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(user.Quests.StatesChanged);
            Subscriber.Enable(AppModel.Payments.OnProductsChange);
        }

        protected override void Refresh(UserReadContext user)
        {
            // A copy is taken so the RemoveAll below edits only this list and not the payments
            // model's collection.
            var simpleOffersProducts = new List<IapProduct>(AppModel.Payments.VisibleProducts);

            // Ascending by weight: for weights 10 and 3 the comparer gives 10 - 3 = 7, so the
            // product with weight 3 comes first.
            simpleOffersProducts.Sort((productLeft, productRight) => productLeft.Weight - productRight.Weight);

            var depositDiscounts = user.Quests.GetDepositDiscountQuests();
            var unreadDepositDiscounts = new List<int>();
           
            for (var index = 0; index < depositDiscounts.Count; index++)
            {
                var depositDiscount = depositDiscounts[index];

                if (depositDiscount == null)
                {
                    continue;
                }

                // Ids are only collected here, and all of them are marked read after the loop in a
                // single edit context.
                if (!user.Quests.GetStateById(depositDiscount.QuestId).IsRead)
                {
                    unreadDepositDiscounts.Add(depositDiscount.QuestId);
                }

                // Every non-null discount, read or unread and trigger or not, hides its product
                // from the simple list, with ids compared case-insensitively. Trigger discounts
                // are removed only afterwards, so their products still vanish here.
                simpleOffersProducts.RemoveAll(bankItem => bankItem.ProductId.Equals(depositDiscount.DepositDiscount.ProductId, StringComparison.OrdinalIgnoreCase));
            }

            // Once marked, these quests count as read on the next refresh and are no longer
            // collected.
            TryTrackUnreadDiscountsOpening(unreadDepositDiscounts);

            // Trigger discounts leave the list before the builders run, so they reach the form
            // only through TriggerPack.
            depositDiscounts.RemoveAll(data => data.DepositDiscount.IsTrigger);
            // The same list feeds all three builders, and each keeps its own subset: Treasure with
            // crystals or money discount, Treasure with items discount, and FirstDeposit with
            // items discount.
            var treasureOffers = MakeDiscountContextes(user, depositDiscounts);
            var specialOffers = MakeItemContextes(user, DiscountGraphicsId.Treasure, depositDiscounts);
            var firstDeposits = MakeItemContextes(user, DiscountGraphicsId.FirstDeposit, depositDiscounts);
            SetTrigger(user);

            SpecialOffers.Set(treasureOffers);
            SpecialItemOffers.Set(specialOffers);
            ItemPacks.Set(firstDeposits);
            SimpleOffers.Set(simpleOffersProducts);
        }

        /// <summary>
        /// If no read trigger quest is found, only the flag is cleared, and TriggerPack keeps
        /// whatever data it was last set with.
        /// </summary>
        private void SetTrigger(UserReadContext user)
        {
            int triggerQuestId;

            if (!AppViewModel.SceneManager.UiSceneContext.TriggerManager.TryGetReadTrigger(user, out triggerQuestId))
            {
                IsTriggerPackActive.Set(false);
                return;
            }   
           
            IsTriggerPackActive.Set(true);
            TriggerPack.Set(user, triggerQuestId, TriggerItemsCount);
        }

        /// <summary>
        /// Opens its own read context because the event arrives outside Refresh; the using block
        /// disposes it afterwards.
        /// </summary>
        private void OnTriggerOfferShown()
        {
            using (var user = AppModel.ReadUserOrUseCurrent())
            {
                SetTrigger(user);
            }
        }

        private void TryTrackUnreadDiscountsOpening(List<int> discountsIds)
        {
            // Returns early on an empty list so that no edit context is opened when there is
            // nothing to mark.
            if (!discountsIds.AotAny()) { return;}

            using (var edit = AppModel.EditUserOrUseCurrent())
            {
                for (var index = 0; index < discountsIds.Count; index++)
                {
                    edit.Quests.MarkAsRead(discountsIds[index]);
                }
            }
        }

        /// <summary>
        /// Keeps non-null Treasure discounts of the crystals or money kind, orders them with
        /// QuestWrapperReadOnly.SortDiscounts, and adds only the contexts whose Set returns true.
        /// An offer whose quest or product cannot be resolved is therefore dropped silently.
        /// </summary>
        private static List<BankItemSpecialOffer> MakeDiscountContextes(UserReadContext user, IList<DiscountQuestData> discounts)
        {
            var filtered = new List<DiscountQuestData>();

            for (var index = 0; index < discounts.Count; index++)
            {
                DiscountQuestData data = discounts[index];

                if (data == null || data.DepositDiscount.GraphicsId != DiscountGraphicsId.Treasure ||
                    (data.DepositDiscount.KindId != DiscountKindId.CrystalsDiscount && data.DepositDiscount.KindId != DiscountKindId.MoneyDiscount))
                {
                    continue;
                }

                filtered.Add(data);
            }

            QuestWrapperReadOnly.SortDiscounts(filtered);
            var result = new List<BankItemSpecialOffer>(filtered.Count);

            for (var index = 0; index < filtered.Count; index++)
            {
                DiscountQuestData data = filtered[index];
                var context = new BankItemSpecialOffer();

                if (context.Set(user, data.QuestId))
                {
                    result.Add(context);
                }
            }

            return result;
        }

        private static List<BankItemsPackContext> MakeItemContextes(UserReadContext user, DiscountGraphicsId graphicsId, IList<DiscountQuestData> discounts)
        {
            // Any graphics id other than FirstDeposit or Treasure gives an empty list without
            // scanning.
            if (graphicsId != DiscountGraphicsId.FirstDeposit && graphicsId != DiscountGraphicsId.Treasure)
            {
                return new List<BankItemsPackContext>();
            }

            var filtered = new List<DiscountQuestData>();

            for (var index = 0; index < discounts.Count; index++)
            {
                DiscountQuestData data = discounts[index];

                // Only the items-discount kind is kept here; the crystals and money kinds go to
                // MakeDiscountContextes instead.
                if (data == null || data.DepositDiscount.GraphicsId != graphicsId || data.DepositDiscount.KindId != DiscountKindId.ItemsDiscount)
                {
                    continue;
                }

                filtered.Add(data);
            }

            QuestWrapperReadOnly.SortDiscounts(filtered);
            var result = new List<BankItemsPackContext>(filtered.Count);

            for (var index = 0; index < filtered.Count; index++)
            {
                DiscountQuestData data = filtered[index];
                var context = new BankItemsPackContext();

                // As in MakeDiscountContextes, a context whose Set returns false is left out of
                // the result.
                if (context.Set(user, data.QuestId, true))
                {
                    result.Add(context);
                }
            }

            return result;
        }
    }
}
