/*
 * Backs the building shop form: five tabbed lists of buildable types filled from the user's buying
 * data. Initialize picks the starting tab and hooks TabIndex changes. Refresh and each later tab
 * change copy TabIndex into _openedTab and State.TabToOpen, then rebuild the lists. Building a
 * list drops types at their sector limit, marks types with missing requirements as locked and
 * sorts unlocked ones first. On the Defense tab it also hides wall and tower types whose sector
 * caps are reached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls.GlobalEventsNotification;

namespace Assets.ViewModel.Base.Forms.BuildingShop
{
    public class BuildingShopContext : FormContext<BuildingShopContext.State>
    {
        /// <summary>
        /// Tab values double as indexes into user.Buying.ShopTabs and into TabIndex, so their order
        /// must match the shop tab order.
        /// </summary>
        public enum Tabs { Resource, Command, Military, Defense, Improvements }

        private bool _workersEnabled;
        /// <summary>
        /// This is the tab FillBuildingCollections reads from, so it must be set before each fill.
        /// </summary>
        private Tabs _openedTab;

        public readonly BoolProperty IsShowDefensiveBuildings = new BoolProperty();
        public readonly Collection<BuildingShopItemContext> ResourceBuildings = new Collection<BuildingShopItemContext>();
        public readonly Collection<BuildingShopItemContext> CommandBuildings = new Collection<BuildingShopItemContext>();
        public readonly Collection<BuildingShopItemContext> MilitaryBuildings = new Collection<BuildingShopItemContext>();
        public readonly Collection<BuildingShopItemContext> ImprovementBuildings = new Collection<BuildingShopItemContext>();
        public readonly Collection<BuildingShopItemContext> DefenseBuildings = new Collection<BuildingShopItemContext>();
        public readonly GlobalEventsNotificationContext GlobalEventsNotification = new GlobalEventsNotificationContext(Quest.GlobalEventNotificationKey.BuildingShop);
        public readonly Property<int> TabIndex = new Property<int>();

        protected override void Initialize(UserReadContext user)
        {
            TitleText.SetLocalizedValue("forms-common_building");
            CheckEmptyState();
            CheckTabToOpen(user);
            // The handler is hooked after the starting tab is chosen; later tab switches rebuild
            // the lists through TabIndexOnChange.
            TabIndex.OnChange += TabIndexOnChange;
        }

        private void CheckTabToOpen(UserReadContext user)
        {
            // A target slot takes priority over any requested tab: the slot's building group picks
            // the tab. Groups not listed in the switch leave TabToOpen unchanged.
            if (CurrentState.SlotId != null)
            {
                var objectType = StaticData.GetObjectType(CurrentState.SlotId.Value);
                switch (objectType.BuildingInfo.GroupId)
                {
                    case BuildingGroupId.Resource:
                        CurrentState.TabToOpen = Tabs.Resource;
                        break;
                    case BuildingGroupId.Administrative:
                        CurrentState.TabToOpen = Tabs.Command;
                        break;
                    case BuildingGroupId.Military:
                        CurrentState.TabToOpen = Tabs.Military;
                        break;
                    case BuildingGroupId.Defensive:
                        CurrentState.TabToOpen = Tabs.Defense;
                        break;
                }
            }
            else if (CurrentState.TabToOpen == Tabs.Resource)
                CurrentState.TabToOpen = FindNextNotEmptyTab(user);
        }

        protected override void Refresh(UserReadContext user)
        {
            // TabToOpen is pushed into TabIndex, then the lists are rebuilt directly for that tab.
            TabIndex.Set((int)CurrentState.TabToOpen);
            ChangeTab(user);
        }

        protected override void RefreshFake()
        {
            // Placeholder content built with SetFake: 25 resource items and 25 defense items, with
            // the defense list shown.
            ResourceBuildings.Set(25, ContextUtils.MakeFake<BuildingShopItemContext>);
            IsShowDefensiveBuildings.Set(true);
            DefenseBuildings.Set(25, ContextUtils.MakeFake<BuildingShopItemContext>);
        }

        protected override void OnDisabled()
        {
            DisableWorkers();
        }

        private void TabIndexOnChange()
        {
            // Changes arriving while the app model is inactive are ignored; the next Refresh
            // reapplies TabIndex.
            if (!AppModel.IsActive)
                return;

            using (var user = AppModel.ReadUserOrUseCurrent())
                ChangeTab(user);
        }

        private void ChangeTab(UserReadContext user)
        {
            // TabIndex is cast straight to Tabs, so it is expected to stay within 0 to 4. Each
            // fill below reads the ShopTabs list of this one tab, because FillBuildingCollections
            // takes its source from _openedTab.
            _openedTab = (Tabs)TabIndex.Value;
            CurrentState.TabToOpen = _openedTab;
            FillBuildingCollections(user, ResourceBuildings);
            FillBuildingCollections(user, CommandBuildings);
            FillBuildingCollections(user, MilitaryBuildings);
            FillBuildingCollections(user, ImprovementBuildings);
            FillBuildingCollections(user, DefenseBuildings);
        }

        /// <summary>
        /// Runs when no slot is given and TabToOpen is still Resource, the enum default. Tabs are
        /// tried in declared order, filling each matching list, and the first with any item wins.
        /// For example, an empty Resource tab and a Command tab with three items give Command. If
        /// all tabs are empty it returns Resource, and _openedTab is left at the last tab tried.
        /// </summary>
        private Tabs FindNextNotEmptyTab(UserReadContext user)
        {
            var count = 0;
            foreach (var tabObj in Enum.GetValues(typeof(Tabs)))
            {
                _openedTab = (Tabs)tabObj;
                switch (_openedTab)
                {
                    case Tabs.Resource:
                        FillBuildingCollections(user, ResourceBuildings);
                        count = ResourceBuildings.Count();
                        break;
                    case Tabs.Command:
                        FillBuildingCollections(user, CommandBuildings);
                        count = CommandBuildings.Count();
                        break;
                    case Tabs.Military:
                        FillBuildingCollections(user, MilitaryBuildings);
                        count = MilitaryBuildings.Count();
                        break;
                    case Tabs.Defense:
                        FillBuildingCollections(user, DefenseBuildings);
                        count = DefenseBuildings.Count();
                        break;
                    case Tabs.Improvements:
                        FillBuildingCollections(user, ImprovementBuildings);
                        count = ImprovementBuildings.Count();
                        break;
                }
                if (count > 0)
                    return (Tabs)tabObj;
            }
            return Tabs.Resource;
        }

        private void FillBuildingCollections(UserReadContext user, Collection<BuildingShopItemContext> collection)
        {
            // A type is offered only while the sector has fewer buildings of it than its sale
            // limit: a limit of 2 with 2 already built drops it.
            var sotCollection = user.Buying.ShopTabs[(int)_openedTab].Where(so => so.SaleableInfo.Limit > user.Sector.GetBuildings(so.Id).ToArray().Length).ToList();
            var lockedTypesData = new Dictionary<long, bool>();

            //Получение полей isLocked
            foreach (var type in sotCollection)
            {
                var missingObjects = user.Buying.GetBuyingObject(type).Buyable.MissingObjects;
                // Locked means the buying object lists at least one missing requirement; a null
                // list counts as unlocked.
                var isLocked = missingObjects != null && missingObjects.Count > 0;
                // Dictionary.Add throws on a repeated key, so each type Id may appear only once in
                // a tab.
                lockedTypesData.Add(type.Id, isLocked);
            }
            //Сортировка
            sotCollection.Sort((a, b) =>
            {
                // Unlocked types sort before locked ones, then by ascending Id: ids 5 locked, 3
                // and 7 unlocked come out as 3, 7, 5.
                if (lockedTypesData[a.Id] && !lockedTypesData[b.Id])
                    return 1;
                if (!lockedTypesData[a.Id] && lockedTypesData[b.Id])
                    return -1;
                return a.Id.CompareTo(b.Id);
            });

            //Заполнение Collection
            collection.Set(sotCollection.Select(sot => new BuildingShopItemContext.Data
            {
                Type = sot,
                IsLocked = lockedTypesData[sot.Id],
                SlotId = CurrentState.SlotId,
                CurrentRobotFinder = CurrentState.CurrentRobotFinder
            }));

            // This runs after the collection is set, so the defense caps remove item contexts that
            // were already created.
            SortByAvailability(user, collection);
        }

        private void SortByAvailability(UserReadContext user, Collection<BuildingShopItemContext> collection)
        {
            // Only the Defense tab is filtered further; other tabs keep the sorted list as it is.
            if (_openedTab == Tabs.Defense)
            {
                //получение доступных типов строений для защитной категории
                var maxWallsForSector = StaticData.Current.MaxWallsPerSector;
                var maxTowersForSector = StaticData.Current.MaxTowersPerSector;
                var walls = user.Sector.GetBuildingsByType(BuildingTypeId.BuildingIdWallLevel1);
                var bases = user.Sector.GetBuildingsByType(BuildingTypeId.BuildingIdDetectors);
                var turrets = user.Sector.GetBuildingsByType(BuildingTypeId.BuildingIdGunTurrets);
                var availableBuildings = new Collection<BuildingShopItemContext>();

                //добавление только доступных типов в массив 
                foreach (var building in collection)
                {
                    if ((int) building.BuildingTypeId == BuildingTypeId.BuildingIdDetectors ||
                        (int) building.BuildingTypeId == BuildingTypeId.BuildingIdGunTurrets)
                    {
                        // Detectors and gun turrets share one tower cap: with a cap of 4, two of
                        // each already placed hides both types.
                        var towerCount = bases.Count() + turrets.Count();
                        if (towerCount >= maxTowersForSector)
                            continue;
                    }
                    if ((int) building.BuildingTypeId == BuildingTypeId.BuildingIdWallLevel1)
                    {
                        // Only level-1 wall buildings are counted against the wall cap.
                        if (walls.Count() >= maxWallsForSector)
                            continue;
                    }
                    availableBuildings.Add(building);
                }

                //перезапись в исходный массив
                collection.Clear();
                // Copying back through Clear and Add keeps the same Collection instance the form
                // exposes.
                foreach (var so in availableBuildings)
                {
                    collection.Add(so);
                }
            }
        }

        private void EnableWorkers(UserReadContext user)
        {
            // The guards make repeated enable or disable calls no-ops; OnDisabled resets the flag.
            if (_workersEnabled)
                return;

            _workersEnabled = true;
        }

        private void DisableWorkers()
        {
            if (!_workersEnabled)
                return;

            _workersEnabled = false;
        }
            
        /// <summary>
        /// Opening parameters kept across refreshes. SlotId, when set, picks the tab and is passed
        /// to each item, and CurrentRobotFinder is also passed to each item. TabToOpen is written
        /// back on every tab change.
        /// </summary>
        public class State
        {
            public int? SlotId;
            public int? ScrollToSceneObjectTypeId;
            public SceneObjectFinder CurrentRobotFinder = new SceneObjectFinder();
            public Tabs TabToOpen;
        }
    }
}
