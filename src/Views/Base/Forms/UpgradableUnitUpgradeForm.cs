/*
 * Binds the upgradable unit upgrade screen to UpgradableUnitUpgradeFormContext and reports
 * FormType.UpgradableUnitUpgradeForm as its form type.
 */
using System;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.Forms.UpgradableUnit;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Forms
{
    public class UpgradableUnitUpgradeForm : Form<UpgradableUnitUpgradeFormContext>
    {
        public override FormType Type
        {
            get { return FormType.UpgradableUnitUpgradeForm; }
        }
    }
}
