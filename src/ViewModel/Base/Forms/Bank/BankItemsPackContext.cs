/*
 * Builds the bank-card view model for an items-pack discount quest, from the user's quest, its
 * discount data and the old and new store products. DoSet rejects discounts of the wrong kind or
 * with a missing quest. Otherwise it fills the priority, prices, labels and crystal totals. It
 * turns the quest bonuses into an item-to-count map, pulls crystal resources out of it into the
 * amount, and lists the remaining items up to a priority-based limit. The colour scheme and
 * picture are chosen last, because both read the GraphicsType and ItemPriority values stored
 * earlier.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Payments;
using Assets.Model.Base.Gameplay.Quests;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Stats;
using Assets.ViewModel.Base.Common;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.Bank
{
    public class BankItemsPackContext : BankItemComplex
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public readonly IntProperty DeltaAmount = new IntProperty();
        public readonly StringProperty Description = new StringProperty();

        public readonly IntProperty CrystalsEquivalent = new IntProperty();
        public readonly StringProperty ExtraLabel = new StringProperty();

        public readonly BoolProperty ShowTimer = new BoolProperty();
        public readonly StringProperty MoreItemsLabel = new StringProperty();
        public readonly BoolProperty ShowMoreItemsLabel = new BoolProperty();
        public readonly Collection<DetailedItemContext> Items = new Collection<DetailedItemContext>();
        public readonly IntProperty ItemPriority = new IntProperty();
        public readonly IntProperty ColorScheme = new IntProperty();
        public readonly IntProperty GraphicsType = new IntProperty();

        /// <summary>
        /// Item type to count map built from the quest bonuses; crystal-resource entries are
        /// removed from it by PopCrystals, so it only holds items shown as items.
        /// </summary>
        private Dictionary<ItemType, int> _chosenItems = new Dictionary<ItemType, int>();

        public Dictionary<ItemType, int> ChosenItems { get { return _chosenItems; } }

        /// <summary>
        /// When false, DoSet lists every chosen item; when true, it lists at most
        /// GetItemsToShowCount for the priority.
        /// </summary>
        private bool _shouldLimitItemsCount;

        #region Set

        public bool Set(UserReadContext user, int qusetId, bool limitItemsCount)
        {
            // Stored before delegating so that a DoSet run by the base overload sees the requested
            // limit; the flag stays set for later calls too.
            _shouldLimitItemsCount = limitItemsCount;
            return Set(user, qusetId);
        }

        /// <summary>
        /// Replaces the icon with the static picture for the given priority, or with an empty
        /// string if there is none.
        /// </summary>
        public void SetPictureByPriority(AggresiveOfferPriority priority)
        {
            UrlCrystalIcon.Set(GetFirstDepositPictureUrl(priority));
        }

        protected override bool DoSet(UserReadContext user, DiscountQuestData discountData,
            IapProduct oldProduct, IapProduct newProduct)
        {
            if (Discount.KindId != DiscountKindId.ItemsDiscount)
            {
                Log.ErrorFormat("Discount KindId != ItemsDiscount. Quest id: {0}.", discountData.QuestId);
                return false;
            }

            Quest quest = user.Quests[discountData.QuestId];
            if (quest == null)
            {
                Log.ErrorFormat("No quest with id {0} were found.", discountData.QuestId);
                return false;
            }

            // First-deposit graphics take the priority the quests report for this discount,
            // falling back to Low when none is found; every other graphics id is treated as High.
            var priority = discountData.DepositDiscount.GraphicsId == DiscountGraphicsId.FirstDeposit
                ? user.Quests.GetAggressiveOfferPriority(discountData) ?? AggresiveOfferPriority.Low
                : AggresiveOfferPriority.High;
            ItemPriority.Set((int)priority);

            GraphicsType.Set((int)discountData.DepositDiscount.GraphicsId);
            CrystalsEquivalent.Set(discountData.DepositDiscount.CrystalsEquivalent);
            ShowTimer.Set(discountData.TimeDeadline != null);

            // The tier is derived from the product only when the quest has no second icon; for
            // example, PurchaseTier 3 gives tier 2.
            if (string.IsNullOrEmpty(discountData.Icon2))
            {
                Tier.Set(newProduct.PurchaseTier - 1);
            }
            NewPrice.Set(Discount.GetProductPrice(newProduct));

            // ShowOldPrice follows the Equals check of AmountNew against 0, and OldPrice is filled
            // only when an old product also exists.
            var showOldPrice = !Discount.AmountNew.Equals(0);
            ShowOldPrice.Set(showOldPrice);
            if (oldProduct != null && showOldPrice)
            {
                OldPrice.Set(Discount.GetOldPrice(newProduct, oldProduct));
            }

            if (discountData.DiscountBonusPercents != null)
            {
                // For example, a bonus of 20 percent gives "SALE\n+20%", and the localized extra
                // text receives "20" formatted with the invariant culture.
                SaleLabel.Set("SALE\n+" + discountData.DiscountBonusPercents.Value + "%");
                ExtraLabel.Set(Localizer.Instance.Localize("forms-formBank_promo_quest_text",
                    discountData.DiscountBonusPercents.Value.ToString(
                        System.Globalization.CultureInfo.InvariantCulture)));
            }
            Description.Set(quest.CallToActionText);

            _chosenItems = ItemsHelper.GetItemTypeToCountMapping(discountData.Bonuses);
            // PopCrystals removes crystal resource items from _chosenItems, so the item list below
            // no longer contains them.
            var crystalsItemsAmount = PopCrystals(_chosenItems);
            var crystalsResourcesAmount = discountData.Bonuses.Resources == null ? 0 : discountData.Bonuses.Resources.GoldMoney;

            OldAmount.Set((int)newProduct.GoldMoney);
            // The crystals from items and from bonus resources are each truncated to int before
            // they are summed. For example, a product with 500, items worth 150 and resources
            // worth 100 give Old 500, Delta 250 and New 750.
            DeltaAmount.Set((int)crystalsItemsAmount + (int)crystalsResourcesAmount);
            NewAmount.Set(OldAmount.Value + DeltaAmount.Value);

            var itemsToShowCount = _shouldLimitItemsCount
                ? GetItemsToShowCount((AggresiveOfferPriority)ItemPriority.Value)
                : int.MaxValue;

            // For example, at Medium priority with 10 chosen items and limiting on, the limit is
            // 6, so the label is shown with 4 and six item contexts are added.
            ShowMoreItemsLabel.Set(_chosenItems != null && _chosenItems.Count > itemsToShowCount);
            if (_chosenItems != null)
            {
                if (ShowMoreItemsLabel)
                {
                    MoreItemsLabel.Set(Localizer.Instance.Localize("forms-formBank_more_items_new",
                        _chosenItems.Count - itemsToShowCount));
                }

                var itemsAdded = 0;
                foreach (var chosenItem in _chosenItems)
                {
                    // With no limit, itemsToShowCount is int.MaxValue and this never stops the
                    // loop early.
                    if (itemsAdded == itemsToShowCount) break;

                    var itemContext = new DetailedItemContext();
                    itemContext.Set(chosenItem.Key, chosenItem.Value);
                    Items.Add(itemContext);
                    itemsAdded++;
                }
            }
            SetColorScheme();
            // Graphics type 2 uses the static first-deposit picture for the computed priority; any
            // other type uses the quest's second picture, but only if it is non-empty.
            if (GraphicsType.Value == 2)
            {
                UrlCrystalIcon.Set(GetFirstDepositPictureUrl((AggresiveOfferPriority) ItemPriority.Value));
            }
            else if (!string.IsNullOrEmpty(quest.PictureUrl2))
            {
                UrlCrystalIcon.Set(quest.PictureUrl2);
            }

            return true;
        }

        /// <summary>
        /// Graphics type 3 is Green. Type 2 is Purple for High, Red for Medium and Blue for any
        /// other priority. Type 1 is Blue. Any other type leaves the previous scheme untouched.
        /// </summary>
        private void SetColorScheme()
        {
            if (GraphicsType.Value == 3)
            {
                ColorScheme.Set((int) ColorSchemeType.Green);
                return;
            }
            if (GraphicsType.Value == 2 && (AggresiveOfferPriority)ItemPriority.Value == AggresiveOfferPriority.High)
            {
                ColorScheme.Set((int) ColorSchemeType.Purple);
                return;
            }
            if (GraphicsType.Value == 2 && (AggresiveOfferPriority)ItemPriority.Value == AggresiveOfferPriority.Medium)
            {
                ColorScheme.Set((int) ColorSchemeType.Red);
                return;
            }
            if (GraphicsType.Value == 2)
            {
                ColorScheme.Set((int) ColorSchemeType.Blue);
                return;
            }
            if (GraphicsType.Value == 1)
            {
                ColorScheme.Set((int) ColorSchemeType.Blue);
            }
        }

        #endregion

        #region Не красиво, важные внутренности вьюмодели доступны напрямую

        public virtual void OnDetailsClick()
        {
            // The popup receives only the quest id and builds its own copy of this context from
            // it.
            AppViewModel.Alerts.Open(PopupType.BankItemsPackPopup, new BankItemsPackPopupContext.State { QuestId = QuestId });
        }

        #endregion

        #region Helpers

        public enum ColorSchemeType
        {
            Purple, Red, Blue, Green
        }

        /// <summary>
        /// The maximum number of items listed on the card: 8 for High, 6 for Medium, and 4 for Low
        /// or any other value.
        /// </summary>
        private static int GetItemsToShowCount(AggresiveOfferPriority aggresiveOfferPriority)
        {
            switch (aggresiveOfferPriority)
            {
                case AggresiveOfferPriority.High: return 8;
                case AggresiveOfferPriority.Medium: return 6;
                default: return 4;
            }
        }

        private static string GetFirstDepositPictureUrl(AggresiveOfferPriority aggresiveOfferPriority)
        {
            // Keyed by the priority's integer value; a missing map or entry yields an empty string
            // rather than null.
            Dictionary<int, string> pictures = StaticData.Current.QuestData.AggressiveOfferPictureByPriority;
            string result;
            return pictures != null && pictures.TryGetValue((int) aggresiveOfferPriority, out result)
                ? result
                : string.Empty;
        }

        /// <summary>
        /// Sums GoldMoney times count over resource-kind items with positive GoldMoney, and removes
        /// those entries from the passed dictionary. For example, a type worth 50 with count 3 adds
        /// 150 and disappears from the map. Null input yields 0.
        /// </summary>
        private static double PopCrystals(IDictionary<ItemType, int> items)
        {
            if (items == null) return 0;

            var keysForRemove = new List<ItemType>();
            // Keys are copied and collected first, and removal happens in a second pass over that
            // list.
            var chosenItemTypes = new List<ItemType>(items.Keys);
            for (var i = 0; i < chosenItemTypes.Count; i++)
            {
                var itemType = chosenItemTypes[i];
                if (itemType.KindId != ItemKindId.Resources
                    || itemType.Resources == null
                    || itemType.Resources.GoldMoney <= 0) continue;

                keysForRemove.Add(itemType);
            }

            double crystalsAmount = 0;
            for (var i = 0; i < keysForRemove.Count; i++)
            {
                var itemType = keysForRemove[i];
                crystalsAmount += itemType.Resources.GoldMoney * items[itemType];
                items.Remove(itemType);
            }

            return crystalsAmount;
        }

        #endregion
    }
}
