/*
 * Builds the unit list for one black market tab, chosen by the tab kind given to the constructor.
 * UpdateUnitsList reads TabIndex: 0 shows attacking units and 1 shows defensive and recon units.
 * The shop kinds filter the static black market troop types by whether they are strategy units,
 * then group and sort them. The infirmary kind lists the user's lost troop types instead. A change
 * to TabIndex only marks the context dirty, and Refresh rebuilds Units and IsEmpty. The optional
 * sub-tab callback receives the index on every rebuild.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.UnitShop;

namespace Assets.ViewModel.Base.Forms.BlackMarket
{
    public class BMUnitsTabContext : RefreshableContext
    {
        public readonly Collection<UnitShopItemContext> Units = new Collection<UnitShopItemContext>();
        public readonly IntProperty TabIndex = new IntProperty(0);
        public readonly StringProperty EmptyLabel = new StringProperty();
        public readonly BoolProperty IsEmpty = new BoolProperty();

        /// <summary>
        /// Optional listener, set by the owning form, that is told the current sub-tab index before
        /// each rebuild.
        /// </summary>
        private Action<int> _onSubTabIndexChanged;
        private readonly UnitsTabKind _unitsTabKind;

        public BMUnitsTabContext(UnitsTabKind unitsTabKind)
        {
            _unitsTabKind = unitsTabKind;
            // Runs with no user and a null callback. Shop kinds get an unsorted attacking list;
            // the infirmary kind returns early and leaves Units untouched.
            UpdateUnitsList();
        }

        public void SetOnChangeSubTabIndexCallback(Action<int> onSubTabIndexChanged)
        {
            _onSubTabIndexChanged = onSubTabIndexChanged;
        }

        protected override void Initialize(UserReadContext user)
        {
            base.Initialize(user);
            TabIndex.OnChange += OnTabChanged;
            // Fills the empty-state text with two numbers: the static resurrection percentage and
            // this user's resurrection discount.
            EmptyLabel.Set(String.Format(Localizer.Instance.Localize("tools-GeoToolTipManager_BUILDINGS_BLACK_MARKET_HOSPITAL_static_discount"), StaticData.Current.ResurrectionData.LossesResurrectionPercents, user.Shop.GetResurrectionDiscount()));
        }

        protected override void Subscribe(UserReadContext user)
        {
            // A level change triggers a rebuild for every kind. Only the infirmary kind also
            // listens for changes to troop losses.
            Subscriber.Enable(user.Experience.OnLevelChanged);
            if (_unitsTabKind == UnitsTabKind.InfantryTab)
            {
                Subscriber.Enable(user.Troops.OnLossesChanged);
            }
        }

        protected override void Refresh(UserReadContext user)
        {
            UpdateUnitsList(user);
        }

        private void UpdateUnitsList(UserReadContext user = null)
        {
            if (_onSubTabIndexChanged != null)
            {
                // The callback fires before the list is built, so the owner sees the index even
                // when it matches no case.
                _onSubTabIndexChanged(TabIndex.Value);
            }
            // Any index other than 0 or 1 leaves Units and IsEmpty as they were.
            switch (TabIndex.Value)
            {
                case 0:
                    UpdateUnitsCollection(TroopsKindId.Attacking, user);
                    break;
                    
                case 1:
                    UpdateUnitsCollection(TroopsKindId.Defensive, user);
                    break;
            }
        }

        private void OnTabChanged()
        {
            // The tab switch itself does no work here; the rebuild happens in Refresh with a real
            // user.
            MarkAsDirty();
        }

        private void UpdateUnitsCollection(TroopsKindId kindId, UserReadContext user)
        {
            if (_unitsTabKind == UnitsTabKind.InfantryTab)
            {
                UpdateInfantryCollection(user, kindId);
            }
            else
            {
                UpdateCollection(kindId, user);
            }
        }

        private void UpdateCollection(TroopsKindId kindId, UserReadContext user)
        {
            // A type is kept only if it has both troop info and saleable info. The simple and
            // strategy kinds differ only in the IsStrategyUnit test.
            var filteredTroopsList = new List<SceneObjectType>();

            foreach (var bmType in StaticData.Current.BlackMarketData.TroopTypes)
            {
                // Black market entries with no matching scene object type are skipped silently.
                var type = StaticData.Current.SceneObjectTypes.Find(sot => sot.Id == (int)bmType.TroopsTypeId);
                if (type == null)
                {
                    continue;
                }

                var shouldBeAdded = false;
                switch (_unitsTabKind)
                {
                    case UnitsTabKind.SimpleUnitsTab:
                        // On the defensive sub-tab, Recon units are included alongside Defensive
                        // ones. A recon unit therefore appears under index 1 and never under index
                        // 0.
                        shouldBeAdded = type.TroopsInfo != null
                                        && type.SaleableInfo != null
                                        && !TroopsTypeIdExtensions.IsStrategyUnit((TroopsTypeId) type.Id)
                                        && (kindId == TroopsKindId.Attacking
                                            ? type.TroopsInfo.KindId == TroopsKindId.Attacking
                                            : type.TroopsInfo.KindId == TroopsKindId.Defensive || type.TroopsInfo.KindId == TroopsKindId.Recon);
                        break;


                    case UnitsTabKind.StrategyUnitsTab:
                        shouldBeAdded = type.TroopsInfo != null
                                        && type.SaleableInfo != null
                                        && TroopsTypeIdExtensions.IsStrategyUnit((TroopsTypeId) type.Id)
                                        && (kindId == TroopsKindId.Attacking
                                            ? type.TroopsInfo.KindId == TroopsKindId.Attacking
                                            : type.TroopsInfo.KindId == TroopsKindId.Defensive || type.TroopsInfo.KindId == TroopsKindId.Recon);
                        break;
                }

                if (shouldBeAdded)
                {
                    filteredTroopsList.Add(type);
                }
            }

            var sortedUnits = new List<UnitShopItemContext>();

            // Groups are added in a fixed order: Aerospace, Artillery, Armoured, then Infantry. A
            // filtered type in any other group is dropped.
            sortedUnits.AddRange(GetSortedUnitsByGroupId(filteredTroopsList, TroopsGroupId.Aerospace, user));
            sortedUnits.AddRange(GetSortedUnitsByGroupId(filteredTroopsList, TroopsGroupId.Artillery, user));
            sortedUnits.AddRange(GetSortedUnitsByGroupId(filteredTroopsList, TroopsGroupId.Armoured, user));
            sortedUnits.AddRange(GetSortedUnitsByGroupId(filteredTroopsList, TroopsGroupId.Infantry, user));

            Units.Set(sortedUnits);
            IsEmpty.Set(sortedUnits.Count < 1);
        }

        private IEnumerable<UnitShopItemContext> GetSortedUnitsByGroupId(IEnumerable<SceneObjectType> source, TroopsGroupId groupId, UserReadContext user)
        {
            // TroopsInfo is non-null here because the filter in UpdateCollection already required
            // it.
            var unitsList = source
                .Where(tso => tso.TroopsInfo.GroupId == groupId)
                .Select(tso => new UnitShopItemContext(tso, UnitShopItemContext.ContentType.BlackMarket))
                .ToList();
            if (user != null)
            {
                // Sorts by the gold price to resurrect one unit, in descending order. Prices 300
                // and 500 put the 500 item first. With a null user (constructor call) the source
                // order is kept.
                unitsList.Sort((p1, p2) => (user.Shop.GetResurrectionPrice(p2.Sot.Id, 1).GoldMoney).CompareTo((user.Shop.GetResurrectionPrice(p1.Sot.Id, 1).GoldMoney)));
            }
            return unitsList;
        }

        private void UpdateInfantryCollection(UserReadContext user, TroopsKindId kindId)
        {
            // Without a user there are no losses to read, so the list is neither cleared nor
            // replaced.
            if (user == null)
            {
                return;
            }

            var collection = new List<UnitShopItemContext>();

            if (user.Troops.IsSuperHospitalHasExpiredTroops())
            {
                // Expired super-hospital losses are wrapped in a new TroopsLosses with a computed
                // expiration and resurrectable counts. They are added before the raw losses, so
                // they win any duplicate type.
                var lossesDate = user.Troops.WonderBattleLosses.TroopsLosses.LossesDate;
                var loss = new TroopsLosses()
                {
                    LossesDate = lossesDate,
                    ExpirationDate = user.Troops.GetExpirationDate(lossesDate),
                    Losses = user.Troops.CalculateResurrectionTroops(user.Troops.WonderBattleLosses.TroopsLosses.Losses)
                };
                AddTroopsLossesToHospitalCollection(collection, loss, kindId);
            }

            if (user.Troops.RawLosses != null)
            {
                foreach (var loss in user.Troops.RawLosses)
            {
                    AddTroopsLossesToHospitalCollection(collection, loss, kindId);
                }
                // The price sort runs only when RawLosses is non-null. If it is null, only the
                // super-hospital items are shown, in the order they were added.
                collection.Sort((firstItem, secondItem) => user.Shop.GetResurrectionPrice(secondItem.Sot.Id, 1).GoldMoney.CompareTo((user.Shop.GetResurrectionPrice(firstItem.Sot.Id, 1).GoldMoney)));
            }
            Units.Set(collection);
            IsEmpty.Set((collection.Count < 1));
        }

        private void AddTroopsLossesToHospitalCollection(List<UnitShopItemContext> collection, TroopsLosses loss, TroopsKindId kindId)
        {
            // Entries are unique by type id: the first loss record that names a type adds it, and
            // later ones are skipped.
            foreach (var troop in loss.Losses.CountByType)
            {
                var sot = StaticData.Current.SceneObjectTypes.Find(s => s.Id == troop.Key);
                if (sot == null)
                {
                    continue;
                }
                if (collection.Find(cxt => cxt.Sot.Id == troop.Key) != null)
                {
                    continue;
                }
                if (sot.TroopsInfo != null)
                {
                    // Uses the same kind rule as the shop tabs: index 0 takes Attacking, and index
                    // 1 takes Defensive or Recon.
                    if (kindId == TroopsKindId.Attacking
                                                       ? sot.TroopsInfo.KindId == TroopsKindId.Attacking
                                                       : sot.TroopsInfo.KindId == TroopsKindId.Defensive || sot.TroopsInfo.KindId == TroopsKindId.Recon)
                    {
                        collection.Add(new UnitShopItemContext(sot, UnitShopItemContext.ContentType.Hospital));
                    }
                }
            }
        }

        /// <summary>
        /// InfantryTab is the kind used by the form's infirmary tab; it reads losses rather than
        /// the shop catalogue.
        /// </summary>
        public enum UnitsTabKind
        {
            SimpleUnitsTab,
            StrategyUnitsTab,
            InfantryTab
        }
    }
}
