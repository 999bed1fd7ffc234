/*
 * Bioplasm form with two tab contexts, production and upgradable unit; TabIndex decides which one
 * is enabled. Changing TabIndex disables the current tab and enables the newly selected one, while
 * the form's own enable and disable pass only touches that current tab.
 */
using System;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.UpgradableUnit;

namespace Assets.ViewModel.Base.Forms.Bioreactor
{
	public class BioreactorContext : FormContext<BioreactorContext.State>
    {
        public readonly BioreactorProductionTabContext BioplasmProductionTab = new BioreactorProductionTabContext();
        public readonly BioreactorUpgradableUnitTabContext UpgradableUnitTabContext = new BioreactorUpgradableUnitTabContext();

        public readonly IntProperty TabIndex = new IntProperty();
        /// <summary>
        /// Read from the feature settings once, when the context is constructed.
        /// </summary>
        public readonly BoolProperty UnitEnabled = new BoolProperty(AppModel.Settings.Features.UpgradeableUnitsEnabled);
        private IContext _currentTab;


        protected override void Initialize(UserReadContext user)
        {
            CheckEmptyState();

            CanGoBack.Set(false);
            TitleText.SetLocalizedValue("forms-BioplasmForm");

            // When the index already matches the requested tab, the handler is called directly so
            // the tab still gets enabled. Otherwise the switch is left to TabIndex's OnChange, to
            // which TabIndexOnChange is attached while the form is enabled.
            if ((Tab)TabIndex.Value != CurrentState.TabToOpen)
            {
                TabIndex.Set((int)CurrentState.TabToOpen);
            }
            else
            {
                TabIndexOnChange();
            }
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
            {
                _currentTab.Enable();
            }
        }

        protected override void DisableChildren()
        {
            if (_currentTab != null)
            {
                _currentTab.Disable();
            }
        }

        private void TabIndexOnChange()
        {
            if (_currentTab != null)
            {
                _currentTab.Disable();
            }

            switch ((Tab)TabIndex.Value)
            {
                case Tab.ProductionTab:
                    _currentTab = BioplasmProductionTab;
                    break;
                case Tab.UnitTab:
                    _currentTab = UpgradableUnitTabContext;
                    break;
                default:
                    // The previous tab has already been disabled, so an unknown index leaves no
                    // tab enabled.
                    throw new InvalidOperationException("Tab doesn't exist");
            }

            if (_currentTab != null)
            {
                _currentTab.Enable();
            }
        }

        public enum Tab
        {
            ProductionTab,
            UnitTab,
            /// <summary>
            /// An alias with the same value as ProductionTab, so both open the production tab.
            /// </summary>
            Making = ProductionTab
        }

        public class State
        {
            public Tab TabToOpen;
        }
    }
}
