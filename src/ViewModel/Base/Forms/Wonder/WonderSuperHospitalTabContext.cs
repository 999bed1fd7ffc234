/*
 * Backs a two-tab list of units lost in wonder battles that the super hospital can still
 * resurrect, together with a countdown until the hospital closes. Initialize sets the description
 * texts, runs the timer check once and hooks the tab change. Subscribe listens to normalization
 * and to the troops' losses-changed event. Refresh rebuilds the list for the attacking or
 * defensive tab chosen by TabIndex. Switching tabs does not rebuild the list directly; it only
 * marks the context dirty.
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Static;
using JetBrains.Annotations;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Forms.BlackMarket;
using Assets.ViewModel.Base.Forms.UnitShop;
using Assets.ViewModel.Base.Popups;

namespace Assets.ViewModel.Base.Forms.Wonder
{
    public class WonderSuperHospitalTabContext: RefreshableContext
    {
        public readonly StringProperty HospitalCloseTimer = new StringProperty();

        public readonly Collection<UnitShopItemContext> Units = new Collection<UnitShopItemContext>();

        public readonly IntProperty TabIndex = new IntProperty();

        public readonly StringProperty HospitalDescriptionText = new StringProperty();

        public readonly StringProperty EmptyLabel = new StringProperty();

        public readonly BoolProperty IsEmpty = new BoolProperty();

        /// <summary>
        /// Only stores the tab index. In Refresh, 0 selects attacking units and 1 selects defensive
        /// units.
        /// </summary>
        public void Set(int tabToOpen)
        {
            TabIndex.Set(tabToOpen);
        }

        protected override void Initialize(UserReadContext user)
        {
            // Runs the timer check right away. If the hospital's time has already run out, the
            // black market opens on its hospital tab as soon as this tab initializes.
            RefreshOnNormalized(user);
            TabIndex.OnChange += OnTabChanged;

            // The discount is passed as a format argument to the localized description.
            var discount = user.Troops.GetSuperHospitalDiscount();

            HospitalDescriptionText.Set(Assets.Model.Base.Common.Localization.Localizer.Instance.Localize("forms-wonderInfo_superHospital_description", discount));

            EmptyLabel.Set(String.Format(Assets.Model.Base.Common.Localization.Localizer.Instance.Localize("forms-wonderInfo_superHospital_emptyDescription")));
        }

        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.EnableOnNormalized(user);

            Subscriber.Enable(user.Troops.OnLossesChanged);
        }

        protected override void Refresh(UserReadContext user)
        {
            // Any TabIndex other than 0 or 1 leaves Units and IsEmpty unchanged.
            switch (TabIndex.Value)
            {
                case 0:
                    UpdateUnitsList(user, TroopsKindId.Attacking);
                    break;
                case 1:
                    UpdateUnitsList(user, TroopsKindId.Defensive);
                    break;
            }
        }

        protected override void RefreshOnNormalized(UserReadContext user)
        {
            // A positive remainder is shown in short date format. Zero or a negative value means
            // the super hospital is closed, and the black market form opens on its Hospital tab
            // with NeedToGoBack false instead.
            var resurrectionTimeLeft = user.Troops.GetSuperHospitalResurrectionTimeLeft();

            if (resurrectionTimeLeft.Ticks > 0)
            {
                HospitalCloseTimer.Set(resurrectionTimeLeft.GetDateTimeString(DateFormatModes.Short));
            }
            else
            {
                AppViewModel.Forms.Open(FormType.BlackMarketForm, new BlackMarketContext.State() 
                {
                    NeedToGoBack = false,
                    TabToOpen = BlackMarketContext.BMTabs.Hospital
                });
            }
        }

        private void OnTabChanged()
        {
            // The rebuild is deferred to Refresh, which receives the current user.
            MarkAsDirty();
        }

        private void UpdateUnitsList(UserReadContext user, TroopsKindId kindId)
        {
            // This local list shadows the Units field. It is filled and sorted first, then handed
            // to the field in a single Set call.
            var Units = new List<UnitShopItemContext>();

            // If the user or their wonder losses are missing, or the resurrection window has
            // elapsed, the list stays empty and IsEmpty becomes true.
            if (user != null && user.Troops.WonderBattleLosses != null
                && user.Troops.IsWonderTroopsLossesResurrectionTimeElapsed() == false)
            {
                foreach (var troop in user.Troops.WonderBattleLosses.TroopsLosses.Losses.CountByType)
                {
                    // Loss entries whose type id has no static scene object type are skipped.
                    var sot = StaticData.Current.SceneObjectTypes.Find(sot1 => sot1.Id == troop.Key);
                    if (sot == null)
                        continue;

                    // Prevents the same scene object type from being added twice.
                    var existedUnit = Units.Find(cxt => cxt.Sot.Id == troop.Key);
                    if (existedUnit != null)
                        continue;

                    // Types without troops info never appear. The defensive tab also takes recon
                    // units, so Defensive matches Defensive or Recon, while Attacking matches only
                    // Attacking.
                    if (sot.TroopsInfo != null)
                    {
                        if (kindId == TroopsKindId.Attacking
                            ? sot.TroopsInfo.KindId == TroopsKindId.Attacking
                            : sot.TroopsInfo.KindId == TroopsKindId.Defensive || sot.TroopsInfo.KindId == TroopsKindId.Recon)
                        {
                            Units.Add(new UnitShopItemContext(sot, UnitShopItemContext.ContentType.SuperHospital));
                        }
                    }
                }

                // Sorts by the gold price to resurrect one unit, highest first, because
                // secondItem's price is compared against firstItem's. For example, with prices 50
                // and 20 the 50-gold unit comes first.
                Units.Sort((firstItem, secondItem) => user.Shop.GetResurrectionPrice(secondItem.Sot.Id, 1)
                    .GoldMoney.CompareTo(user.Shop.GetResurrectionPrice(firstItem.Sot.Id, 1).GoldMoney));
            }

            this.Units.Set(Units);
            // True exactly when no loss passed the filters.
            IsEmpty.Set(Units.Count < 1);
        }
    }
}
