/*
 * Chooses the wonder and the starting tab in Refresh, then lets TabIndex drive which tab context
 * is set up and enabled. Only one tab is live at a time. The change handler disables the current
 * tab, sets up the newly chosen one and enables it, and the form's own enable and disable reach
 * only that tab. The handler is subscribed only while the form is enabled, and the chosen tab is
 * written back to the state.
 */
using System;
using Assets.Model.Base.Gameplay;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.Wonder
{
    /// <summary>
    /// Wonder form: the wonder's holder, its bonuses and the super hospital, one tab enabled at a
    /// time. Without a wonder id in the state, the wonder of the user's alliance is shown.
    /// </summary>
    public class WonderInfoContext : FormContext<WonderInfoContext.State>
    {
        public readonly WonderInfoTabContext InfoTab = new WonderInfoTabContext();
        public readonly WonderSettingsTabContext BonusesTab = new WonderSettingsTabContext();
        public readonly WonderSuperHospitalTabContext SuperHospitalTab = new WonderSuperHospitalTabContext();
        public readonly IntProperty TabIndex = new IntProperty(0);

        /// <summary>
        /// Null until the change handler has run once, so the child enable and disable calls skip
        /// it before then.
        /// </summary>
        private IContext _currentTab;
        private long _wonderId;

        public class State
        {
            public Tab? TabToOpen;
            public long WonderId;
            public int SubTabToOpen;
        }

        /// <summary>
        /// The order of members matters because TabIndex stores them as integers starting at 0.
        /// </summary>
        public enum Tab
        {
            Info,
            Bonuses,
            SuperHospital,
        }

        protected override void Refresh(UserReadContext user)
        {
            CheckEmptyState();

            _wonderId = CurrentState.WonderId;
            // A wonder id of 0 means none was asked for; the alliance's wonder is used only when
            // the user has an alliance with a wonder.
            if (_wonderId == 0 && user.Alliance != null && user.Alliance.WonderId.HasValue)
                _wonderId = user.Alliance.WonderId.Value;

            var tab = CurrentState.TabToOpen ?? Tab.Info;
            // When the index already holds the wanted tab, the handler is run here so that this
            // tab is set up again with the current wonder id.
            if ((Tab) TabIndex.Value == tab)
                TabIndexOnChange();

            TabIndex.Set((int) tab);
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
                case Tab.Info:
                    InfoTab.Set(_wonderId);
                    _currentTab = InfoTab;
                    break;
                case Tab.Bonuses:
                    BonusesTab.Set(_wonderId);
                    _currentTab = BonusesTab;
                    break;
                case Tab.SuperHospital:
                    // This tab gets the sub-tab from the state, not the wonder id.
                    SuperHospitalTab.Set(CurrentState.SubTabToOpen);
                    _currentTab = SuperHospitalTab;
                    break;
                default:
                    throw new InvalidOperationException("Tab doesn't exist");
            }

            CurrentState.TabToOpen = selectedTab;
            _currentTab.Enable();
        }
    }
}
