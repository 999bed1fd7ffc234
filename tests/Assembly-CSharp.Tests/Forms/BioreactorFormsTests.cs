/*
 * Checks the bioreactor form's list of timed productions, and the immediate conversion form's
 * limit and price for a chosen number of packages. WithConversions swaps the static conversion
 * data for two jobs, an immediate one and a timed one, then runs the test body. It puts the old
 * data back in finally, so a failing assertion still leaves the static data as it was.
 */
using System;
using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Bioreactor;
using Json;
using Xunit;

namespace Assembly_CSharp.Tests.Forms
{
    /// <summary>
    /// The bioreactor's timed production and its immediate conversion of uranium and titanite to
    /// biochips.
    /// </summary>
    public class BioreactorFormsTests : FormJobs
    {
        // The immediate job 100 (10 uranium and 50 titanite for 25 biochips) and a timed one.
        private const string Conversions = "{\"t\":[{\"i\":100,\"c\":{\"u\":10,\"t\":50},\"o\":{\"c\":25}},{\"i\":101,\"c\":{\"m\":20},\"o\":{\"c\":5},\"d\":2}]}";

        private static void WithConversions(Action test)
        {
            // Read inside the session before the swap, so finally can restore it.
            var conversions = SignedInSession.Run(() => StaticData.Current.ResourcesConversionData);
            SignedInSession.Run(() => StaticData.Current.ResourcesConversionData = Conversions.FromJsonStr<StaticResourcesConversionData>());
            try
            {
                test();
            }
            finally
            {
                SignedInSession.Run(() => StaticData.Current.ResourcesConversionData = conversions);
            }
        }

        [Fact]
        public void TheBioreactorListsTheTimedProductions()
        {
            WithConversions(() =>
            {
                var bioreactor = OpenForm<BioreactorContext>(FormType.BioreactorForm);

                // Only job 101 counts as a timed production here. Job 100 is the immediate one.
                Assert.Single(bioreactor.BioplasmProductionTab.ProductionTypes);
            });
        }

        [Fact]
        public void TheImmediateConversionOffersWhatTheUraniumAndTitanitePayForAndPricesTheChosenPackages()
        {
            WithConversions(() =>
            {
                // 100 uranium and 200 titanite pay for 4 packages.
                SignedInSession.Run(() =>
                {
                    using (var user = AppModel.EditUser())
                    {
                        // Adding the difference from the current amounts leaves the user with
                        // exactly 100 uranium and 200 titanite, whatever they held before.
                        var raw = user.Resources.Raw;
                        user.Resources.Add(new Resources(0, 0, 100 - raw.Uranium, 200 - raw.Titanite, 0, 0, 0));
                    }
                });

                var immediate = OpenForm<BioreactorImmediateContext>(FormType.BioreactorImmediateForm);

                // One package costs 10 uranium and 50 titanite. The 100 uranium would pay for 10
                // packages but the 200 titanite for only 4, so the maximum is 4.
                Assert.Equal(4, immediate.MaxQuantity.Value);
                Assert.Equal(100, immediate.MaxQuantityLabel.Value);
                // The slider is set inside the session so the dependent values update. Three
                // packages need 3 × 10 = 30 uranium.
                SignedInSession.Run(() => immediate.SliderSelectorValue.Set(3));
                Assert.Equal(150, immediate.InputSelectorValue.Value);
                Assert.Equal(30, immediate.RequiredResources.Resources.Uranium);
            });
        }
    }
}
