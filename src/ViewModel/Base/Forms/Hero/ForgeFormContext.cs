/*
 * Runs the forge form with four tabs, of which only one tab context is enabled at a time.
 * Initialize finds the hero craft workshop building, keeps it in a finder for the info tab, sets
 * the title and listens for TabIndex changes. A tab switch disables the old tab and enables the
 * new one, and form enable and disable reach only that current tab. Refresh brings TabIndex in
 * line with State.TabToOpen, which triggers the switch, and publishes crafting flags; it re-runs
 * when crafting finishes or the order changes.
 */
using System;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.Forms.BuildingInfo;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using UnityEngine;

namespace Assets.ViewModel.Base.Forms.Hero
{
    public class ForgeFormContext : FormContext<ForgeFormContext.State>
    {
        /// <summary>
        /// TabIndex values map to these members by position: Info 0, Recipes 1, Store 2,
        /// CraftingOrder 3.
        /// </summary>
        public enum Tab
        {
            Info,
            Recipes,
            Store,
            CraftingOrder
        }

        public class State
        {
            public Tab TabToOpen;
        }

        private IContext _currentTab;

        public readonly BuildingInfoTabContext ForgeInfoTab = new BuildingInfoTabContext();
        public readonly RecipesTabContext RecipesTab = new RecipesTabContext();
        public readonly StoreTabContext StoreTab = new StoreTabContext();
        public readonly CraftingOrderTabContext OrderTab = new CraftingOrderTabContext();

        public readonly BoolProperty CraftingExists = new BoolProperty();
        public readonly BoolProperty CraftingCompleted = new BoolProperty();
        /// <summary>
        /// Starts at -1 so the first Refresh always differs from any tab and fires the switch.
        /// </summary>
        public readonly Property<int> TabIndex = new Property<int>(-1);

        /// <summary>
        /// Keeps the workshop so the info tab can get the matching object each time it opens.
        /// </summary>
        private readonly SceneObjectFinder _soFinder = new SceneObjectFinder();

        protected override void Initialize(UserReadContext user)
        {
            CheckEmptyState();
            CanGoBack.Set(false);

            var building = user.Sector.GetBuildingByType(BuildingTypeId.BuildingIdHeroCraftWorkshop);
            // Without a workshop in the sector the form cannot initialize and throws.
            if (building == null)
            {
                throw new NullReferenceException("BuildingIdSenate SceneObject not found");
            }
            _soFinder.SetObject(building);
            TitleText.Set(building.Type.Name);

            TabIndex.OnChange += TabIndexOnChange;
        }

        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(user.Hero.CraftingFinished);
            Subscriber.Enable(user.Hero.CraftingOrderChanged);
        }

        protected override void EnableChildren()
        {
            if (_currentTab != null)
                _currentTab.Enable();
        }

        protected override void DisableChildren()
        {
            if (_currentTab != null)
                _currentTab.Disable();
        }

        private void TabIndexOnChange()
        {
            // Writes the chosen tab back into the state so a later Refresh does not switch it
            // back.
            CurrentState.TabToOpen = (Tab)TabIndex.Value;
            
            // Dispose last tab contexes
            if (_currentTab != null)
                _currentTab.Disable();

            // Get and initialize current tab
            _currentTab = GetTabContext(CurrentState.TabToOpen);
            // An index outside the Tab values leaves no tab active.
            if (_currentTab == null) return;
            _currentTab.Enable();
        }

        private IContext GetTabContext(Tab tab)
        {
            SceneObject originalBuilding;
            switch (tab)
            {
                case Tab.Info:
                    // The info tab is given the building again every time it is selected.
                    originalBuilding = _soFinder.GetCorrespondingObject();
                    ForgeInfoTab.Set(originalBuilding);
                    return ForgeInfoTab;
                case Tab.Recipes:
                    return RecipesTab;
                case Tab.Store:
                    return StoreTab;
                case Tab.CraftingOrder:
                    return OrderTab;
            }

            return null;
        }

        protected override void Refresh(UserReadContext user)
        {
            // Update tab index, after 'hero open forgeTab' 
            if (TabIndex.Value != (int)CurrentState.TabToOpen)
                TabIndex.Set((int)CurrentState.TabToOpen);

            CraftingExists.Set(user.Hero.CraftExists);
            // CraftExists is checked first, so IsAlreadyBuilt is read only when a craft exists.
            CraftingCompleted.Set(user.Hero.CraftExists && user.Hero.CurrentCraftOrder.IsAlreadyBuilt);
        }
    }
}
