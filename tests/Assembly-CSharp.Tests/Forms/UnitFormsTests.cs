/*
 * Checks the unit shop, buying, hospital and info forms against the session's starting user, who
 * has 25 troopers and money for five more. Each test opens its form with a given state, or through
 * another form's callback, and reads the view model's values. The hospital test sets resurrection
 * prices and losses, and waits until the troopers come back. It then removes the three it added,
 * so later tests see the starting count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Forms.BlackMarket;
using Assets.ViewModel.Base.Forms.UnitInfo;
using Assets.ViewModel.Base.Forms.UnitShop;
using Newtonsoft.Json.Linq;
using Xunit;
using static Assembly_CSharp.Tests.Forms.FormSteps;

namespace Assembly_CSharp.Tests.Forms
{
    public class UnitFormsTests : FormJobs
    {
        [Fact]
        public void TheUnitShopListsTheTabsUnitsWithTheCountTheUserHasAndCanPayFor()
        {
            var shop = OpenForm<UnitShopContext>(FormType.UnitShopForm, new UnitShopContext.State { TabToOpen = UnitShopContext.Tab.Cybernetic });

            // The trooper is the first of the Cybernetic tab's infantry; the tests below look it
            // up by type.
            var trooper = shop.Infantry.Collection.First();
            Assert.Equal((int)TroopsTypeId.InfantryUnit1, trooper.TypeId.Value);
            Assert.Equal("Trooper", trooper.Name.Value);
            Assert.Equal(25, trooper.HasCount.Value);
            // 500 money at 100 a unit.
            Assert.Equal(5, trooper.AvailableCount.Value);
            // The tab lists no armoured units for this user.
            Assert.Empty(shop.Armoured.Collection);
        }

        [Fact]
        public void TheUnitBuyingFormOffersAsManyUnitsAsTheResourcesPayFor()
        {
            var sot = SignedInSession.Run(() => StaticData.GetObjectType((int)TroopsTypeId.InfantryUnit1));
            var buying = OpenForm<UnitInfoContext>(FormType.UnitBuyingForm, new UnitInfoContext.State(sot, UnitWrapperReadOnly.UnitSource.Default, null, TroopsOwnerType.Own, false));

            Assert.Equal("Trooper", buying.TitleText.Value);
            Assert.True(buying.DefaultContext.IsBuyable.Value);
            // The buying form caps the quantity at the five the money pays for, and starts from
            // one.
            Assert.Equal(5, buying.DefaultContext.MaxUnitQuantity.Value);
            Assert.Equal(1, buying.DefaultContext.MinUnitQuantity.Value);
        }

        [Fact]
        public void TheHospitalResurrectsLostTroopersFromTheirBuyingForm()
        {
            const int trooper = (int)TroopsTypeId.InfantryUnit1;
            EditUser(user =>
            {
                // Each trooper costs 2 to bring back, and five were lost. The losses expire in a
                // day, so they stay on offer during the test.
                user.Shop.SetRessurectionPrices(new Dictionary<int, double> { { trooper, 2 } });
                user.Troops.RawLosses = new List<TroopsLosses> { new TroopsLosses { LossesDate = DateTime.UtcNow, ExpirationDate = DateTime.UtcNow.AddDays(1), Losses = new Troops(trooper, 5) } };
            });
            // The count before is read so the check below can look for exactly three more,
            // whatever earlier tests left.
            var troopers = ReadUser(u => u.Troops.Get().CountByType[trooper]);
            var market = OpenForm<BlackMarketContext>(FormType.BlackMarketForm, new BlackMarketContext.State { TabToOpen = BlackMarketContext.BMTabs.Hospital });

            var buying = OpenFormBy<UnitInfoContext>(FormType.UnitBuyingForm, market.InfirmaryTab.Units.Single().OnOpenCallback);
            // The 50 crystals pay for more than the 5 lost at 2 each.
            Assert.Equal(5, buying.DefaultContext.MaxUnitQuantity.Value);
            SignedInSession.Run(() => buying.DefaultContext.InputSelectorValue.Set(3));
            // The answer gives back the 3 troopers picked, matching the sent body.
            SignedInSession.SetNextAnswer("BuyResurrection", "{\"p\":{\"g\":6},\"t\":{\"t\":{\"1\":3}},\"i\":[]}");

            // The sent body's "o" object carries the picked troops; three must be asked for.
            var sent = JObject.Parse(Sent("BuyResurrection", buying.DefaultContext.OnBuyClick).Body)["o"];
            Assert.Equal(3, (long)sent["t"]["t"]["1"]);
            SignedInSession.StepUntil(() =>
            {
                // The user read is disposed by the using block on every poll of the wait.
                using (var user = AppModel.ReadUser())
                {
                    return user.Troops.Get().CountByType[trooper] == troopers + 3;
                }
            }, "the troopers to be back");
            // Removes the three brought back, so the trooper count is as before the test.
            EditUser(user => user.Troops.RemoveTroops(new Troops(trooper, 3)));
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
