using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Forms.UnitInfo;
using Assets.ViewModel.Base.Forms.UnitShop;
using Xunit;

namespace Assembly_CSharp.Tests.Forms
{
    public class UnitFormsTests : FormJobs
    {
        public UnitFormsTests()
        {
            FormSteps.TrooperInInfantry();
        }

        [Fact]
        public void TheUnitShopListsTheTabsUnitsWithTheCountTheUserHasAndCanPayFor()
        {
            var shop = OpenForm<UnitShopContext>(FormType.UnitShopForm, new UnitShopContext.State { TabToOpen = UnitShopContext.Tab.Cybernetic });

            var trooper = shop.Infantry.Collection.Single();
            Assert.Equal((int)TroopsTypeId.InfantryUnit1, trooper.TypeId.Value);
            Assert.Equal("Trooper", trooper.Name.Value);
            Assert.Equal(25, trooper.HasCount.Value);
            // 500 money at 100 a unit.
            Assert.Equal(5, trooper.AvailableCount.Value);
            Assert.Empty(shop.Armoured.Collection);
        }

        [Fact]
        public void TheUnitBuyingFormOffersAsManyUnitsAsTheResourcesPayFor()
        {
            var sot = SignedInSession.Run(() => StaticData.GetObjectType((int)TroopsTypeId.InfantryUnit1));
            var buying = OpenForm<UnitInfoContext>(FormType.UnitBuyingForm, new UnitInfoContext.State(sot, UnitWrapperReadOnly.UnitSource.Default, null, TroopsOwnerType.Own, false));

            Assert.Equal("Trooper", buying.TitleText.Value);
            Assert.True(buying.DefaultContext.IsBuyable.Value);
            Assert.Equal(5, buying.DefaultContext.MaxUnitQuantity.Value);
            Assert.Equal(1, buying.DefaultContext.MinUnitQuantity.Value);
        }

        [Fact]
        public void TheUnitInfoFormShowsTheUnitsParameters()
        {
            var sot = SignedInSession.Run(() => StaticData.GetObjectType((int)TroopsTypeId.InfantryUnit1));
            var info = OpenForm<UnitInfoContext>(FormType.UnitInfoForm, new UnitInfoContext.State(sot, UnitWrapperReadOnly.UnitSource.Default, null, TroopsOwnerType.Own, false));

            Assert.Equal("Trooper", info.TitleText.Value);
            Assert.True(info.ParametersContext.ShowAttack.Value);
            // The label before the value comes from the string tables, which are empty.
            Assert.Equal("12", info.ParametersContext.AttackString.Value.Trim());
        }
    }
}
