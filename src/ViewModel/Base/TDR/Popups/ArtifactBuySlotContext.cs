/*
 * Drives a popup that lets the user buy another artifact slot, identified by a global slot index.
 * Set reads the user once to load the price, the user's gold money and whether the price can be
 * paid, and picks the title and info texts from the index. OnOpenClicked reads the price again,
 * goes through the mini-bank checks for gold or for other resources, and calls BuyStorage, which
 * turns the index into an active-slot or storage-slot command. A private lock flag is held from
 * the click until a check refuses or the command fails, and a success closes the popup.
 */
using System;
using Assets.Model.Base;
using Assets.Model.Base.Common;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Artifacts;
using Assets.Model.Base.Gameplay.Artifacts.Commands;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects.Info;
using Assets.Model.Base.Network.GameServer;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;



namespace Assets.ViewModel.Base.TDR.Popups
{
    public class ArtifactBuySlotContext : PopupContext<ArtifactBuySlotContext.State>
    {
        // VM Contextes
        public readonly ResourcesContext Price = new ResourcesContext();

        // VM Properties
        public readonly BoolProperty IsGoldPrice = new BoolProperty();
        /// <summary>
        /// True only when the price uses gold money and the user's resources cover the whole price.
        /// </summary>
        public readonly BoolProperty IsEnoughCrystals = new BoolProperty(false);
        /// <summary>
        /// Gold money is cast to int before it is stored, so any fraction is dropped.
        /// </summary>
        public readonly DoubleProperty YourCrystals = new DoubleProperty(0);
        public readonly StringProperty TitleText = new StringProperty();
        public readonly StringProperty InfoText = new StringProperty();

        /// <summary>
        /// Little flag for restrict doublespendings if user spam click on action button
        /// </summary>
        private bool _purchaseLocked;

        public class State
        {
            /// <summary>
            /// A global index across both storages; GetStorageByIdx maps it to the active or
            /// storage kind.
            /// </summary>
            public readonly int SlotIndex = -1;

            public State(int slotIdx)
            {
                SlotIndex = slotIdx;
            }
        }

        protected override void Set()
        {
            using (var user = AppModel.ReadUser())
            {
                Price.Set(GetSlotPriceByIdx(user, CurrentState.SlotIndex));

                IsGoldPrice.Set(Price.Resources.GoldMoney > 0);
                YourCrystals.Set((int)user.Resources.Raw.GoldMoney);

                var isEnoghtRes = user.Resources.IsEnough(Price.Resources);
                IsEnoughCrystals.Set(IsGoldPrice && isEnoghtRes);

                // Indexes below 6 use the buy-cell texts, and all other indexes use the
                // artifact-cell texts.
                if (CurrentState.SlotIndex < 6)
                {
                    TitleText.Set(Localization.Get("artifactsForm_BuyCellTitle"));
                    InfoText.Set(Localization.Get("artifactsForm_BuyCellInfo"));
                }
                else
                {
                    TitleText.Set(Localization.Get("artifactsForm_artifactCellTitle"));
                    InfoText.Set(Localization.Get("artifactsForm_artifactCellDescription"));
                }
            }
        }


        /// <summary>
        /// The price is read again at click time instead of being taken from the Price context.
        /// </summary>
        public void OnOpenClicked()
        {
            if (!Lock())
                return;

            Resources resourcesPrice;
            using (var user = AppModel.ReadUser())
            {
                resourcesPrice = GetSlotPriceByIdx(user, CurrentState.SlotIndex);
            }

            if (resourcesPrice.GoldMoney > 0)
            {
                // If the crystal check fails, the lock is released so the user can try again.
                if (!MiniBankHelper.CheckAndShowMissingCrystalsPopup(resourcesPrice))
                {
                    Unlock();
                    return;
                }

                BuyStorage(null, resourcesPrice);
            }
            else
            {
                // The callback given here takes the lock again before buying with the missing
                // resources. A false result releases the lock and stops.
                if (!MiniBankHelper.CheckAndShowMissingResourcesPopup(
                    resourcesPrice, (missingResources, price) =>
                    {
                        if (!Lock())
                            return;
                        BuyStorage(missingResources, price);
                    }))
                {
                    Unlock();
                    return;
                }

                BuyStorage(null, resourcesPrice);
            }
        }

        public void OnCloseClick()
        {
            Close(false);
        }

        /// <summary>
        /// Both parameters default to null. missingResources is non-null only on the path that
        /// comes from the missing-resources callback. An index that maps to neither storage throws.
        /// </summary>
        private void BuyStorage(Resources missingResources = null, Resources resourcesPrice = null)
        {
            var storageId = ArtifactWrapperReadOnly.GetStorageByIdx(CurrentState.SlotIndex);

            switch (storageId)
            {
                case ArtifactStorageId.Active:
                    // Only the active-slot command takes the slot index; the storage-slot command
                    // does not.
                    var cmd = new ArtifactsBuyActiveSlotCmd(CurrentState.SlotIndex, missingResources, resourcesPrice);
                    cmd .IfOk(cmd1 => HandleSuccesfullPurchase())
                        .IfError(cmd1 => HandlePurchaseFailure())
                        .Execute();
                    break;

                case ArtifactStorageId.Storage:
                    new ArtifactsBuyStorageSlotCmd(missingResources, resourcesPrice)
                        .IfOk(cmd1 => HandleSuccesfullPurchase())
                        .IfError(cmd1 => HandlePurchaseFailure())
                        .Execute();
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// A success closes the popup and does not release the lock.
        /// </summary>
        private void HandleSuccesfullPurchase()
        {
            OnCloseClick();
        }

        private void HandlePurchaseFailure()
        {
            Unlock();
        }

        private static Resources GetSlotPriceByIdx(UserReadContext user, int globalIdx)
        {
            // Starts from an all-zero price, so an index that maps to neither storage gives a zero
            // price.
            var resourcePrice = new Resources(0, 0, 0, 0, 0, 0, 0);
            var type = ArtifactWrapperReadOnly.GetStorageByIdx(globalIdx);

            switch (type)
            {
                case ArtifactStorageId.Storage:
                    resourcePrice = user.ArtifactData.GetStorageSlotPrice();
                    break;
                case ArtifactStorageId.Active:
                    resourcePrice = user.ArtifactData.GetActiveSlotPrice();
                    break;
            }

            return resourcePrice;
        }

        /// <summary>
        /// Returns false while a purchase is in progress; otherwise it takes the lock and returns
        /// true.
        /// </summary>
        private bool Lock()
        {
            if (_purchaseLocked) 
                return false;

            _purchaseLocked = true;
            return true;
        }

        private void Unlock()
        {
            _purchaseLocked = false;
        }
    }
}
