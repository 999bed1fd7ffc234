using System.Collections.Generic;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Troops;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.UpgradableUnit;
using Json;
using Xunit;

namespace Assembly_CSharp.Tests.Forms
{
    public class UnitUpgradeFormsTests : FormJobs
    {
        [Fact]
        public void TheUpgradeFormOffersAsManyUpgradesAsTheUsersLowerUnitsMake()
        {
            // Three of the lower unit (9200) make one of the upper (9201), for two upgrade items.
            var types = new List<SceneObjectType>
            {
                Unit(9200, "Hound", "{\"p\":{\"m\":100}}"),
                Unit(9201, "Wolf", "{\"p\":{\"m\":100},\".ru\":{\"t\":{\"9200\":3}},\".ri\":{\"2310\":2}}")
            };
            EditStatic(data => data.SceneObjectTypes.AddRange(types));
            EditUser(user => user.Troops.Get().CountByType[9200] = 7);
            try
            {
                var upgrade = OpenForm<UpgradableUnitUpgradeFormContext>(FormType.UpgradableUnitUpgradeForm, new UpgradableUnitUpgradeFormContext.State(TroopsTypeId.UpgradeableUnit11, TroopsTypeId.UpgradeableUnit12));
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
                Assert.Equal(6, upgrade.FromUuContext.UnitsCount.Value);
            }
            finally
            {
                EditUser(user => user.Troops.Get().CountByType.Remove(9200));
                EditStatic(data => types.ForEach(t => data.SceneObjectTypes.Remove(t)));
            }
        }

        private static SceneObjectType Unit(int id, string name, string saleableLevel)
        {
            return ("{\"i\":" + id + ",\"n\":{\"c\":\"" + name + "\"},\"gi\":{\"li\":{\"1\":{\"u\":\"" + name.ToLowerInvariant() + "\"}}},\"si\":{\"lc\":[" + saleableLevel + "]},\"ti\":{\"g\":22,\"k\":0,\"lc\":[{\"r\":{},\"b\":{\"a\":12,\"d\":[{\"g\":0,\"d\":3}]},\"s\":5,\"c\":10}]}}").FromJsonStr<SceneObjectType>(false);
        }
    }
}
