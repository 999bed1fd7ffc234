/*
 * Builds the bindable view state for one boost item in a boost list and routes the use and
 * buy-and-use actions to commands. The constructor stores the item type, boost kind and price,
 * then fills the display properties only for items that carry time-boost data, resource-boost
 * data, or stat effects that are all sector-mining stats for silver, titanite, uranium or money.
 * UseItem checks the item, whether the app is active and the price. It sends resource boosts
 * straight to buy or activate commands and hands every other boost kind to UseConcreteItem, which
 * subclasses override.
 */
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.EntityEffects.Data;
using Assets.Model.Base.Gameplay.Items.Commands;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Shop.Commands;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.Depository;
using Assets.ViewModel.Base.Forms.Hero;
using System;
using System.Linq;

namespace Assets.ViewModel.Base.Forms.Boost
{
    public class BoostItemContext : SimpleContext
    {
        #region Public Properties

        public readonly StringProperty Name = new StringProperty();
        public readonly StringProperty AccelerationValue = new StringProperty();
        public readonly StringProperty AmountInStock = new StringProperty();
        public readonly BoolProperty BoostSendingTroopsFlag = new BoolProperty();

        public readonly DoubleProperty ItemCost = new DoubleProperty();

        public readonly IntProperty Count = new IntProperty();

        public readonly IntProperty ItemIdForWizard = new IntProperty();
        public readonly ItemContext Item = new ItemContext();

        public BoostItemContext(UserReadContext user, ItemType itemType, int count, BoostTypeId boostTypeId, Resources price)
        {
            ItemType = itemType;
            BoostTypeId = boostTypeId;
            Price = price;

            // Init runs after the three properties are assigned because it reads ItemType and
            // Price.
            Init(user, count);
        }

        #endregion

        protected ItemType ItemType { get; private set; }
        protected BoostTypeId BoostTypeId { get; private set; }
        protected Resources Price { get; private set; }

        public double AccelerationSeconds { get; private set; }

        #region Initialization

        private void Init(UserReadContext user, Int32 count)
        {
            // This is the same acceptance rule as in BoostUpdater.FillBoostList. An item with
            // neither BoostData nor ResourcesBoostData passes only if it has at least one stat
            // effect and every effect is a sector-mining stat. A rejected item leaves all
            // properties at their defaults.
            if (ItemType == null ||
                ((ItemType.BoostData == null &&
                  ItemType.ResourcesBoostData == null &&
                  (ItemType.StatEffects == null ||
                  ItemType.StatEffects.Count == 0 ||
                  ItemType.StatEffects.Any(effect => effect.Stat != EntityStatKindId.SectorMiningSilver &&
                                                     effect.Stat != EntityStatKindId.SectorMiningTitanite &&
                                                     effect.Stat != EntityStatKindId.SectorMiningUranium &&
                                                     effect.Stat != EntityStatKindId.SectorMiningMoney)))))
            {
                return;
            }

            // The count is appended after a space, inside the bracketed tag and the closing [-],
            // to the localized label; for example, count 3 gives the label followed by "
            // [82BDF9]3[-]".
            AmountInStock.Set(Localizer.Instance.Localize("forms-formItems_itemsCount") + string.Format(" {0}{1}[-]", "[82BDF9]", count));
            ItemCost.Set(Price.GoldMoney);
            Count.Set(count);
            Name.Set(ItemType.GraphicsInfo.Description);
            // The item view shows the count taken from the user's inventory, not the count
            // argument.
            Item.Set(ItemType, user.Items.GetItemsCount(ItemType.Id));
            ItemIdForWizard.Set(ItemType.Id);

            if (ItemType.BoostData == null)
            {
                return;
            }

            // Resource-only items return above, so they keep AccelerationSeconds at 0.
            // FillBoostList sorts by this value descending, so those items end up last.
            AccelerationSeconds = BoostSendingTroopsFlag.Value ? 0 : ItemType.BoostData.TimeSeconds;
        }

        #endregion

        #region Purchase Item

        public void OnUseItem()
        {
            UseItem(false);
        }

        public void OnBuyAndUseItem()
        {
            UseItem(true);
        }

        /// <summary>
        /// The base does nothing, so a plain BoostItemContext, which is what
        /// BoostUpdater.CreateBoostItemContext builds by default, takes no action for non-resource
        /// boosts.
        /// </summary>
        protected virtual void UseConcreteItem(bool shouldBuy)
        {
        }

        protected void UseItem(bool shouldBuy)
        {
            if (ItemType == null || AppModel.IsActive == false)
            {
                return;
            }

            // A null Price stops both paths. When buying, the missing-crystals check runs first,
            // and a false result stops the purchase.
            if (Price == null || (shouldBuy && !MiniBankHelper.CheckAndShowMissingCrystalsPopup(Price)))
            {
                return;
            }

            // Resource boosts are fully handled here, so UseConcreteItem is never reached for
            // them.
            if (TryUserResourceItem(shouldBuy))
            {
                return;
            }

            UseConcreteItem(shouldBuy);
        }

        /// <summary>
        /// Returns true only for resource boost kinds, after sending a buy command or an activate
        /// command depending on shouldBuy.
        /// </summary>
        private bool TryUserResourceItem(bool shouldBuy)
        {
            if (BoostTypeId.IsResourceBoost() == false)
            {
                return false;
            }

            if (shouldBuy)
            {
                new BuyItemCmd(ItemType.Id).Execute();
            }
            else
            {
                new ActivateItemCmd(ItemType.Id).Execute();
            }

            return true;
        }

        #endregion
    }
}
