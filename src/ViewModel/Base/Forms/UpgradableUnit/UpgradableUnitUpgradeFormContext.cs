/*
 * Form for merging units of one upgradable level into the next. Its State carries the lower
 * (consumed) and clicked (target) type ids. Subscribe resolves both scene object types and listens
 * to their buyable changes. Refresh works out the upgrade-item cost per unit, the merge ratio,
 * availability and quantity bounds, then syncs the selection. The numeric input and the slider
 * mirror each other through handlers attached in OnEnabled. Each selection change recalculates the
 * required items and the preview counts shown on the two cards. Upgrade first rejects missing
 * prerequisites, then buys directly if the troop model reports the operation as safe, or after a
 * confirmation dialog otherwise.
 */
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Shop.Commands;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.TDR.Popups;
using System;
using System.Linq;
using System.Collections.Generic;
using Assets.ViewModel.Base.Popups;

namespace Assets.ViewModel.Base.Forms.UpgradableUnit
{
    public class UpgradableUnitUpgradeFormContext : FormContext<UpgradableUnitUpgradeFormContext.State>
    {
        public readonly IntProperty InputSelectorValue = new IntProperty();
        public readonly IntProperty MaxUnitQuantity = new IntProperty();
        public readonly IntProperty MinUnitQuantity = new IntProperty();
        public readonly IntProperty MinUnitQuantityLabel = new IntProperty();
        public readonly DoubleProperty SliderSelectorValue = new DoubleProperty();
        public readonly BoolProperty IsAvailable = new BoolProperty();
        public readonly ResourcesContext RequiredResources = new ResourcesContext();
        public readonly BioreactorUpgradableUnitItemContext FromUuContext = new BioreactorUpgradableUnitItemContext();
        public readonly BioreactorUpgradableUnitItemContext ToUuContext = new BioreactorUpgradableUnitItemContext();
        public readonly BoolProperty IsCurrentlyAvailable = new BoolProperty();
        public readonly IntProperty FromUuCount = new IntProperty();

        private SceneObjectType _fromSot;
        private SceneObjectType _toSot;
        /// <summary>
        /// Upgrade items needed per resulting unit at the target's next level. It keeps its
        /// previous value, initially 0, when the target has no buying object.
        /// </summary>
        private Int32 _currentUuCost;
        /// <summary>
        /// Number of lower-level units consumed to make one upper-level unit.
        /// </summary>
        private Int32 _troopsCountRequiredToMerge;         


        protected override void Initialize(UserReadContext user)
        {
            CanGoBack.Set(true);
        }

        protected override void Subscribe(UserReadContext user)
        {
            CheckEmptyState();
            // Both types are looked up from the form State by id; Refresh and the click handlers
            // use these fields.
            _fromSot = StaticData.Current.SceneObjectTypes.FirstOrDefault(sot => sot.TroopsInfo != null && sot.SaleableInfo != null && sot.Id == (Int32)CurrentState.PrevLevelUnitTypeId);
            _toSot = StaticData.Current.SceneObjectTypes.FirstOrDefault(sot => sot.TroopsInfo != null && sot.SaleableInfo != null && sot.Id == (Int32)CurrentState.ClickedUnitTypeId);

            var fromSot = user.Buying.GetBuyingObject(_fromSot);
            if (fromSot != null)
            {
                Subscriber.Enable(fromSot.BuyableOnChanged);
            }

            var toSot = user.Buying.GetBuyingObject(_toSot);
            if (toSot != null)
            {
                Subscriber.Enable(toSot.BuyableOnChanged);
            }
        }

        protected override void Refresh(UserReadContext user)
        {
            FromUuContext.Set(_fromSot);
            ToUuContext.Set(_toSot);

            var sot = user.Buying.GetBuyingObject(_toSot);
            if (sot != null)
            {
                _currentUuCost = sot.Type.SaleableInfo.GetRequiredItemsCountByTypeId(ItemTypeId.UnitUpgradeItem, sot.NextLevel);
                RequiredResources.SetUpgradableUnitItems(_currentUuCost, true, string.Empty);
            }

            // Read from the target's first level info, keyed by the source type id; a missing key
            // throws KeyNotFoundException. The divisions below are integer divisions, so a ratio
            // of 0 would throw DivideByZeroException.
            _troopsCountRequiredToMerge = (Int32)_toSot.SaleableInfo.LevelInfos[0].RequiredTroops.CountByType[_fromSot.Id];

            // Available only when neither the source type nor the target type is locked.
            IsAvailable.Set(!user.Buying.GetBuyingObject(_fromSot).Buyable.IsLocked && !user.Buying.GetBuyingObject(_toSot).Buyable.IsLocked);
            FromUuCount.Set(TroopsHelper.GetUserTroopsCountByKindId(user, _fromSot.Id));

            // Bounds are set first so that the selection sync afterwards works against the current
            // min and max.
            CheckAvailableQuantity(user);
            ChangeSelectedValue();

            // If the user owns fewer source units than one merge needs (for example 2 with a ratio
            // of 3), the preview is 0. Otherwise the current input is used, as with 7 owned, since
            // 7/3 = 2 is not zero.
            var initialCount = FromUuCount.Value / _troopsCountRequiredToMerge == 0 ? 0 : InputSelectorValue.Value;
            ToUuContext.SetInitialUnitsCount(initialCount);
            // The source card previews the units consumed; for example 2 upgrades at a ratio of 3
            // show 6.
            FromUuContext.SetInitialUnitsCount(initialCount * _troopsCountRequiredToMerge);
        }

        protected override void OnDisabled()
        {
            // Handlers are removed here and added back in OnEnabled, so disabling and re-enabling
            // does not attach them twice.
            InputSelectorValue.OnChange -= SelectionInputChanged;
            SliderSelectorValue.OnChange -= ChangeSelectedValue;
            MaxUnitQuantity.OnChange -= OnMaxQuantityChanged;
        }

        protected override void OnEnabled()
        {
            InputSelectorValue.OnChange += SelectionInputChanged;
            SliderSelectorValue.OnChange += ChangeSelectedValue;
            MaxUnitQuantity.OnChange += OnMaxQuantityChanged;
        }

        private void CheckAvailableQuantity(UserReadContext user)
        {
            var minQuantity = 1;
            var userTroopsCount = TroopsHelper.GetUserTroopsCountByKindId(user, _fromSot.Id);
            // The minimum is 1 unless the user owns no source units, in which case it is 0.
            if (minQuantity > userTroopsCount)
            {
                minQuantity = 0;
            }

            // Integer division gives whole merges only; for example 10 owned at a ratio of 3 gives
            // a max of 3. The max is forced to 0 when either type is locked.
            MaxUnitQuantity.Set(IsAvailable ? userTroopsCount / _troopsCountRequiredToMerge : 0);

            MinUnitQuantity.Set(minQuantity);
            MinUnitQuantityLabel.Set(minQuantity);
            IsCurrentlyAvailable.Set(IsAvailable && MaxUnitQuantity > 0);
        }

        private void OnMaxQuantityChanged()
        {
            // When no merge is possible the input drops to 0, and SelectionInputChanged then moves
            // the slider to 0 as well.
            if (MaxUnitQuantity.Value == 0)
            {
                InputSelectorValue.Set(0);
            }
        }

        private void SelectionInputChanged()
        {
            SliderSelectorValue.Set(InputSelectorValue.Value);
        }

        private void ChangeSelectedValue()
        {
            // Math.Round uses banker's rounding by default, so 2.5 becomes 2 and 3.5 becomes 4.
            var quantity = (Int32)Math.Round(SliderSelectorValue.Value);
            InputSelectorValue.Set(quantity);

            // Cost scales linearly; for example 4 units at 5 items each need 20 items.
            var requiredUu = InputSelectorValue.Value * _currentUuCost;

            Int32 userUusCount;
            // A temporary user context is opened only to read the owned UnitUpgradeItem count, and
            // it is disposed right after.
            using (var user = Assets.Model.Base.AppModel.ReadUserOrUseCurrent())
            {
                userUusCount = user.Items.GetItemsCount((int)ItemTypeId.UnitUpgradeItem);
            }

            // The second argument marks whether the user owns enough items for the current
            // selection.
            RequiredResources.SetUpgradableUnitItems(requiredUu, userUusCount >= requiredUu, string.Empty);

            // Applies the same zero rule as Refresh, so the cards preview nothing while the user
            // cannot make even one merge.
            var count = FromUuCount.Value / _troopsCountRequiredToMerge == 0 ? 0 : InputSelectorValue.Value;
            ToUuContext.UnitsCount.Set(count);
            FromUuContext.UnitsCount.Set((count * _troopsCountRequiredToMerge));
        }

        public void IncreaseSelectedQuantity()
        {
            var value = Math.Round(SliderSelectorValue.Value);
            // The selection never goes above the current max; each press steps the rounded value
            // by 1.
            if (value >= MaxUnitQuantity.Value)
            {
                return;
            }

            SliderSelectorValue.Set(++value);
        }

        public void DecreaseSelectedQuantity()
        {
            var value = (Int32)Math.Round(SliderSelectorValue.Value);
            // Decreasing stops at the minimum, and is also blocked when the max is 0 or 1, so a
            // single possible merge keeps the selection fixed.
            if (value <= MinUnitQuantity.Value || MaxUnitQuantity.Value == 0 || MaxUnitQuantity.Value == 1)
            {
                return;
            }

            SliderSelectorValue.Set(--value);
        }

        public void OnUpgradeClick()
        {
            using (var user = AppModel.ReadUserOrUseCurrent())
            {
                // && binds tighter than ||, so either type alone reporting RequiredObjectsMissing
                // shows the notification and aborts.
                if (user.Buying.GetBuyingObject(_fromSot) != null && user.Buying.GetBuyingObject(_fromSot).Buyable.Status == BuyableStatus.RequiredObjectsMissing || user.Buying.GetBuyingObject(_toSot) != null && user.Buying.GetBuyingObject(_toSot).Buyable.Status == BuyableStatus.RequiredObjectsMissing)
                {
                    AppModel.Notifications.Push("notification-uu_upgradingIsNotAvailable", NotificationGroupId.None);
                    return;
                }
            }

            var operationSafe = false;
            using (var user = AppModel.ReadUserOrUseCurrent())
            {
                // The check covers the target type with the count shown on the target card, which
                // ChangeSelectedValue keeps in step with the selection.
                operationSafe = user.Troops.CheckOperationIsSafe(new Dictionary<int, long> { { _toSot.Id, ToUuContext.UnitsCount.Value } });
            }
            
            if (operationSafe)
            {
                BuyUnits();
            }
            else
            {
                ShowAlertPopUp();
            }
        }

        private void BuyUnits()
        {
            // The target card's long count is cast to Int32 for the purchase. On success the user
            // is notified and the previous form reopens.
            var sot = SceneObjectFactory.MakeBuyingTroops(_toSot, (Int32)ToUuContext.UnitsCount.Value);

            new BuyTroopsCmd(sot).IfOk(cmd =>
                {
                    AppModel.Notifications.Push("notifications-uu_upgradeFinished", NotificationGroupId.None);
                    AppViewModel.Forms.OpenPrevious();
                }).Execute();
        }

        private void ShowAlertPopUp()
        {
            // Only a Yes answer buys; any other result does nothing.
            AppViewModel.Dialogs.OpenMessageBox(Localizer.Instance.Localize("forms-formUnitsShop_unitItemRenderer_troops_warning"), DialogResult.Yes | DialogResult.No, true, result =>
            {
                if (result == DialogResult.Yes)
                {
                    BuyUnits();
                }
            });
        }

        public void OpenCalculator()
        {
            // The calculator is limited to the same min and max as the slider.
            AppViewModel.Popups.Open(PopupType.CalculatorPopup, new CalculatorPopupContext.State
            {
                NeedToUseSignedValues = false,
                SimpleValue = true,
                OnOkClickAction = OnCalculatorValueSet,
                StickToLeft = true,
                MinValue = (Int32)MinUnitQuantity,
                MaxValue = (Int32)MaxUnitQuantity
            });
        }

        public void OnCalculatorValueSet(CalculatorDataFields data)
        {
            // Int32.Parse throws FormatException on non-numeric text. Setting the input moves the
            // slider through SelectionInputChanged.
            InputSelectorValue.Set(Int32.Parse(data.FirstField));
        }

        public class State
        {
            /// <summary>
            /// The target type, whose units are bought.
            /// </summary>
            public TroopsTypeId ClickedUnitTypeId;
            /// <summary>
            /// The source type, whose units are consumed in the merge.
            /// </summary>
            public TroopsTypeId PrevLevelUnitTypeId;

            public State(TroopsTypeId prevLevelTypeId, TroopsTypeId clickedTypeId)
            {
                PrevLevelUnitTypeId = prevLevelTypeId;
                ClickedUnitTypeId = clickedTypeId;
            }

            public State()
            {
            }
        }
    }
}
