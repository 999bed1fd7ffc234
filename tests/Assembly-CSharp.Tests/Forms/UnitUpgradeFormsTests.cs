/*
 * Checks that the upgrade form from UpgradeableUnit11 to UpgradeableUnit12 counts the user's lower
 * units, caps the chosen quantity at what they make, and restores the lower unit's count
 * afterwards.
 */
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base.Gameplay.Troops;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.UpgradableUnit;
using Xunit;

namespace Assembly_CSharp.Tests.Forms
{
    public class UnitUpgradeFormsTests : FormJobs
    {
        [Fact]
        public void TheUpgradeFormOffersAsManyUpgradesAsTheUsersLowerUnitsMake()
        {
            // Three of the shipped lower unit (9200) make one of the upper (9201), for two upgrade
            // items.
            EditUser(user => user.Troops.Get().CountByType[9200] = 7);
            try
            {
                var upgrade = OpenForm<UpgradableUnitUpgradeFormContext>(FormType.UpgradableUnitUpgradeForm, new UpgradableUnitUpgradeFormContext.State(TroopsTypeId.UpgradeableUnit11, TroopsTypeId.UpgradeableUnit12));
                // The refresh queue is run so the form's values are up to date before they are
                // read.
                SignedInSession.Run(() => AppViewModel.RefreshQueue.Refresh());

                Assert.Equal(7, upgrade.FromUuCount.Value);
                Assert.Equal(2, upgrade.MaxUnitQuantity.Value);
                Assert.True(upgrade.IsCurrentlyAvailable.Value);

                // The third step stops at the most the units make.
                SignedInSession.Run(() =>
                {
                    upgrade.IncreaseSelectedQuantity();
                    upgrade.IncreaseSelectedQuantity();
                    upgrade.IncreaseSelectedQuantity();
                });
                Assert.Equal(2, upgrade.InputSelectorValue.Value);
                Assert.Equal(2, upgrade.ToUuContext.UnitsCount.Value);
                // Two upgrades use 6 of the 7 lower units, the number the lower unit's context
                // shows.
                Assert.Equal(6, upgrade.FromUuContext.UnitsCount.Value);
            }
            finally
            {
                // Removes the key rather than writing the old count, so the user again has no
                // units of type 9200.
                EditUser(user => user.Troops.Get().CountByType.Remove(9200));
            }
        }
    }
}
