using System;
using Assets.Model.Base.Gameplay;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.CommandCenter.Locations;
using Assets.ViewModel.Base.Forms.CommandCenter.MovingUnits;
using Assets.ViewModel.Base.Forms.CommandCenter.TroopsInSector;
using Assets.ViewModel.Base.Forms.CommandCenter.UnitsAtFront;

namespace Assets.ViewModel.Base.Forms.CommandCenter
{
    /// <summary>
    /// Command center form: the troops in the own sector, the moving units, the units at the front
    /// and the own locations. Only the tab picked by TabIndex is enabled; a sub tab given in the
    /// state is passed to the tab that has sub tabs.
    /// </summary>
    public class CommandCenterContext : FormContext<CommandCenterContext.State>
    {
        public readonly TroopsInSectorContext TroopsInSector = new TroopsInSectorContext();
        public readonly MovingUnitsContext MovingUnits = new MovingUnitsContext();
        public readonly UnitsAtFrontContext UnitsAtFront = new UnitsAtFrontContext();
        public readonly LocationsContext Locations = new LocationsContext();
        public readonly IntProperty TabIndex = new IntProperty(0);

        private IContext _currentTab;

        public class State
        {
            public Tab TabToOpen;
            public SubTab? SubTabIdx;
        }

        /// <summary>
        /// The order of members matters because TabIndex stores them as integers starting at 0.
        /// Attack is the own sector's troops, the ones at hand to send.
        /// </summary>
        public enum Tab
        {
            Attack,
            MovingUnits,
            UnitsAtFront,
            Locations,
        }

        /// <summary>
        /// Each value is the sub tab index inside its tab: Mine and Others (or ForeignTroops) of
        /// the moving units, the four garrison lists of the units at the front.
        /// </summary>
        public enum SubTab
        {
            Mine = 0,
            Others = 1,
            ForeignTroops = 1,
            GarrisonReinforce = 0,
            GarrisonInvasion = 1,
            GarrisonDeposits = 2,
            GarrisonEmitters = 3,
        }

        protected override void Refresh(UserReadContext user)
        {
            CheckEmptyState();

            // Setting TabIndex to the value it already holds raises no change event, so the open
            // tab is switched by hand here.
            if ((Tab) TabIndex.Value == CurrentState.TabToOpen)
                TabIndexOnChange();

            TabIndex.Set((int) CurrentState.TabToOpen);
        }

        protected override void OnEnabled()
        {
            TabIndex.OnChange += TabIndexOnChange;
        }

        protected override void OnDisabled()
        {
            TabIndex.OnChange -= TabIndexOnChange;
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
            if (_currentTab != null)
                _currentTab.Disable();

            var selectedTab = (Tab) TabIndex.Value;
            switch (selectedTab)
            {
                case Tab.Attack:
                    _currentTab = TroopsInSector;
                    break;
                case Tab.MovingUnits:
                    SetSubTab(MovingUnits.TabIndex);
                    _currentTab = MovingUnits;
                    break;
                case Tab.UnitsAtFront:
                    SetSubTab(UnitsAtFront.TabIndex);
                    _currentTab = UnitsAtFront;
                    break;
                case Tab.Locations:
                    _currentTab = Locations;
                    break;
                default:
                    throw new InvalidOperationException("Tab doesn't exist");
            }

            // The sub tab is used once; the state then remembers only the tab, so a later refresh
            // keeps the sub tab the user picked.
            CurrentState.TabToOpen = selectedTab;
            CurrentState.SubTabIdx = null;

            _currentTab.Enable();
        }

        private void SetSubTab(Property<int> subTabIndex)
        {
            if (CurrentState.SubTabIdx.HasValue)
                subTabIndex.Set((int) CurrentState.SubTabIdx.Value);
        }
    }
}
