/*
 * Runs the advisers form, whose four report tabs are child contexts with only one enabled at a
 * time. TabIndex drives the choice: its change handler disables the old tab, enables the new one
 * and saves it in the form state, which Refresh restores. Edit mode lives in a static flag pushed
 * to every tab through UpdateEditMode, and it is turned off on enable, on disable and after
 * deleting all.
 */
using System;
using Assets.Model.Base.Gameplay;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.Advisers
{
    /// <summary>
    /// Advisers form: the military, scientific, trade and diplomacy reports, one tab enabled at a
    /// time. The edit mode is shared by every report row, so rows built later show it too.
    /// </summary>
    public class AdvisersContext : FormContext<AdvisersContext.State>
    {
        /// <summary>
        /// Static, so one value holds across form instances; SetEditMode is its only writer.
        /// </summary>
        public static bool IsEditModeCurrentlyOn { get; private set; }

        public readonly MilitaryReportsTabContext MilitaryReports = new MilitaryReportsTabContext();
        public readonly ScientificReportsTabContext ScientificReports = new ScientificReportsTabContext();
        public readonly TradeReportsTabContext TradeReports = new TradeReportsTabContext();
        public readonly DiplomacyReportsTabContext DiplomacyReports = new DiplomacyReportsTabContext();
        public readonly IntProperty TabIndex = new IntProperty(0);
        public readonly BoolProperty IsEditMode = new BoolProperty();

        /// <summary>
        /// The tab last enabled by TabIndexOnChange; null until the first tab change.
        /// </summary>
        private IContext _currentTab;

        public class State
        {
            public Tabs Tab;
        }

        /// <summary>
        /// The order of members matters because TabIndex stores them as integers starting at 0.
        /// </summary>
        public enum Tabs
        {
            MilitaryReports,
            ScientificReports,
            TradeReports,
            DiplomacyReports,
        }

        protected override void Initialize(UserReadContext user)
        {
            CheckEmptyState();
        }

        protected override void Refresh(UserReadContext user)
        {
            CheckEmptyState();
            // When the index already matches the saved tab, the handler is called directly, so
            // that tab is enabled even if the Set below leaves the value as it is.
            if ((Tabs) TabIndex.Value == CurrentState.Tab)
                TabIndexOnChange();

            TabIndex.Set((int) CurrentState.Tab);
        }

        protected override void OnEnabled()
        {
            // Edit mode starts off each time, before the change handler is attached.
            SetEditMode(false);
            TabIndex.OnChange += TabIndexOnChange;
        }

        protected override void OnDisabled()
        {
            // Removed here to match OnEnabled, so repeated enables do not attach the handler
            // twice.
            TabIndex.OnChange -= TabIndexOnChange;
            SetEditMode(false);
        }

        protected override void EnableChildren()
        {
            // Only the current tab follows the form's enable state; the other three stay disabled.
            if (_currentTab != null)
                _currentTab.Enable();
        }

        protected override void DisableChildren()
        {
            if (_currentTab != null)
                _currentTab.Disable();
        }

        public void OnEditClick()
        {
            // Toggles from the static flag, not from IsEditMode.
            SetEditMode(!IsEditModeCurrentlyOn);
        }

        public void OnReadAllClick()
        {
            // Acts on the tab shown by TabIndex; an index outside the enum does nothing here.
            switch ((Tabs) TabIndex.Value)
            {
                case Tabs.MilitaryReports: MilitaryReports.ReadAll(); break;
                case Tabs.ScientificReports: ScientificReports.ReadAll(); break;
                case Tabs.TradeReports: TradeReports.ReadAll(); break;
                case Tabs.DiplomacyReports: DiplomacyReports.ReadAll(); break;
            }
        }

        public void OnDeleteAllClick()
        {
            switch ((Tabs) TabIndex.Value)
            {
                case Tabs.MilitaryReports: MilitaryReports.DeleteAll(); break;
                case Tabs.ScientificReports: ScientificReports.DeleteAll(); break;
                case Tabs.TradeReports: TradeReports.DeleteAll(); break;
                case Tabs.DiplomacyReports: DiplomacyReports.DeleteAll(); break;
            }
            // Edit mode ends after deleting, in every tab.
            SetEditMode(false);
        }

        private void SetEditMode(bool on)
        {
            IsEditModeCurrentlyOn = on;
            IsEditMode.Set(on);
            // Every tab is told, not only the current one, so the mode reaches hidden tabs as
            // well.
            MilitaryReports.UpdateEditMode();
            ScientificReports.UpdateEditMode();
            TradeReports.UpdateEditMode();
            DiplomacyReports.UpdateEditMode();
        }

        private void TabIndexOnChange()
        {
            if (_currentTab != null)
                _currentTab.Disable();

            var selectedTab = (Tabs) TabIndex.Value;
            switch (selectedTab)
            {
                case Tabs.MilitaryReports:
                    _currentTab = MilitaryReports;
                    break;
                case Tabs.ScientificReports:
                    _currentTab = ScientificReports;
                    break;
                case Tabs.TradeReports:
                    _currentTab = TradeReports;
                    break;
                case Tabs.DiplomacyReports:
                    _currentTab = DiplomacyReports;
                    break;
                default:
                    // Unlike the click handlers, an unknown index throws here, after the old tab
                    // was disabled but before _currentTab or the saved state change.
                    throw new InvalidOperationException("Tab doesn't exist");
            }

            // Saved so that Refresh can bring back the same tab.
            CurrentState.Tab = selectedTab;
            _currentTab.Enable();
        }
    }
}
