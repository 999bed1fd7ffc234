/*
 * Each test opens a sector building's form by tapping the building, as a player would, and checks
 * what the form shows first: its tab, counts, levels and layout. Tests that change user data store
 * an undo action in _restore, which Dispose runs after the base cleanup. The trade gateway test
 * also queues a canned reply for the offers request, then reads the request body the session
 * recorded to check the search range that was sent.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Artifacts;
using Assets.ViewModel.Base.Forms.Bunker;
using Assets.ViewModel.Base.Forms.CommandCenter;
using Assets.ViewModel.Base.Forms.Cyberlab;
using Assets.ViewModel.Base.Forms.Embassy;
using Assets.ViewModel.Base.Forms.TradeGateway;
using Newtonsoft.Json.Linq;
using Xunit;
using static Assembly_CSharp.Tests.Forms.FormSteps;

namespace Assembly_CSharp.Tests.Forms
{
    /// <summary>
    /// The forms of the sector's buildings, opened as a tap on the building opens them.
    /// </summary>
    public class SectorBuildingFormsTests : FormJobs
    {
        /// <summary>
        /// A test sets this when it has edited user data that must be put back. It stays null
        /// otherwise, and Dispose then skips it.
        /// </summary>
        private Action _restore;

        public override void Dispose()
        {
            // The base cleanup runs first, and the user data is restored after it.
            base.Dispose();
            if (_restore != null)
            {
                _restore();
            }
        }

        [Fact]
        public void TheTradeGatewaySearchesTheSelectedRangeOfResources()
        {
            var gateway = Tap<TradeGatewayContext>(Building(124), FormType.TradeGatewayForm);

            // A tap opens the delivery tab, with the saved range of its sliders.
            Assert.Equal((int)TradeGatewayContext.Tab.Resources, gateway.TabIndex.Value);
            // A new user's saved slider range runs from 500 to 10000.
            Assert.Equal(500, gateway.ResourcesTab.LowerSliderValue.Value);
            Assert.Equal(10000, gateway.ResourcesTab.UpperSliderValue.Value);

            // 25000 is past the 20000 mark, where the upper slider stops meaning a limit.
            SignedInSession.Run(() => gateway.ResourcesTab.UpperSliderValue.Set(25000));
            // This queues the reply the next GetOffers call receives: no offers. The offers form
            // is then expected to end showing its empty label.
            SignedInSession.SetNextAnswer("TradingOffers.GetOffers", "{\"c\":0,\"o\":[],\"n\":[]}");
            // The last GetOffers call made before the search is kept. The wait below compares
            // against it so it does not read a request from an earlier test.
            var before = SignedInSession.LastCall("TradingOffers.GetOffers");
            // Clicking the named search handler is expected to open the trading offers form, whose
            // context is returned.
            var offers = OpenFormBy<TradingOffersContext>(FormType.TradingOffersForm, Click(gateway.ResourcesTab, "OnSearchResourcesClick"));
            SignedInSession.StepUntil(() => SignedInSession.LastCall("TradingOffers.GetOffers") != before, "the search to be sent");

            // The sent request's JSON body is parsed, to read the bounds the sliders produced.
            var request = JObject.Parse(SignedInSession.LastCall("TradingOffers.GetOffers").Body);
            // The lower bound "n" is still the untouched 500.
            Assert.Equal(500, (long)request["n"]);
            // 20000 and more on the upper slider is no upper limit.
            Assert.Equal(long.MaxValue, (long)request["x"]);
            // The search has finished when loading stops and the empty label shows, which fits the
            // empty reply queued above.
            SignedInSession.StepUntil(() => !offers.IsLoading.Value && offers.IsEmptyLabelShow.Value, "no offers to be found");
        }

        [Fact]
        public void TheEmbassyShowsTheConsulateOnItsBuildingTab()
        {
            var embassy = Tap<EmbassyContext>(Building(101), FormType.EmbassyForm);

            // The embassy form is titled "Consulate", opens on its building info tab and shows
            // level 1.
            Assert.Equal("Consulate", embassy.TitleText.Value);
            Assert.Equal((int)EmbassyContext.Tab.BuildingInfo, embassy.TabIndex.Value);
            Assert.Equal(1, embassy.BuildingInfo.Level.Value);
        }

        [Fact]
        public void TheCyberlabCountsTheFriendsAndCyborgs()
        {
            // The cyborg count and today's creations are read before the tap, as the baseline the
            // form should repeat.
            var cyborgs = ReadUser(u => u.CyborgData.CyborgsCount);
            var madeToday = ReadUser(u => u.CyborgData.TodayCyborgsCreatedByMe);
            // These are the static limits the lab's maxima are compared with.
            var limits = SignedInSession.Run(() => StaticData.Current.CyborgData);

            var lab = Tap<CyberlabContext>(Building(600), FormType.CyberlabForm);

            // A new user has no friends; the count is a float, hence 0f.
            Assert.Equal(0f, lab.FriendsTab.FriendsCount.Value);
            Assert.Equal(cyborgs, lab.FriendsTab.CyborgsCount.Value);
            // The lab adds neither cyborgs nor creations a day.
            Assert.Equal(limits.CyborgsLimit, lab.FriendsTab.MaxCyborgsCount.Value);
            // The remaining creations are the daily limit minus today's. For example, a limit of 5
            // with 2 already made leaves 3.
            Assert.Equal(limits.CyborgsCreatedDailyLimit - madeToday, lab.FriendsTab.MutagenCount.Value);
        }

        [Fact]
        public void TheCommandCenterTotalsTheTroopsInTheSector()
        {
            // The user's troops: the 25 troopers of a new user, whatever others left.
            Dictionary<int, long> troops = null;
            EditUser(u =>
            {
                // The counts are copied into a new dictionary because Clear below would empty the
                // same object.
                troops = new Dictionary<int, long>(u.Troops.Get().CountByType);
                u.Troops.Get().CountByType.Clear();
                // Only type 1 is kept, with 25 units, so the sector's total is known.
                u.Troops.Get().CountByType[1] = 25;
            });
            // The restore empties the counts again and writes back every saved type and count.
            _restore = () => EditUser(u =>
            {
                u.Troops.Get().CountByType.Clear();
                foreach (var count in troops)
                {
                    u.Troops.Get().CountByType[count.Key] = count.Value;
                }
            });

            var center = Tap<CommandCenterContext>(Building(110), FormType.CommandCenterForm);

            var rows = center.TroopsInSector.TroopsInSectorList;
            // There are two rows: the sector's troops first, then the bunker's.
            Assert.Equal(2, rows.Count);
            Assert.Equal("25", rows[0].TroopsAmount.Value);
            // Nothing is in the bunker.
            Assert.Equal("0", rows[1].TroopsAmount.Value);
        }

        [Fact]
        public void TheBunkerIsEmptyOfTroops()
        {
            var bunker = Tap<BunkerContext>(Building(150), FormType.BunkerForm);

            // A fresh bunker holds no troops and is at level 1.
            Assert.True(bunker.IsEmpty.Value);
            Assert.Equal(1, bunker.BuildingInfoTab.Level.Value);
        }

        [Fact]
        public void TheArtifactsFormLaysOutItsCells()
        {
            // Two active slots a kind; the new user's layout: the storage beyond its first ten
            // slots locked.
            var artifacts = Tap<ArtifactsContext>(Building(139), FormType.ArtifactsForm);

            // Two active slots for each of three kinds makes 6. Quarantine has 10 cells and the
            // repository 50.
            Assert.Equal(6, artifacts.ActiveCells.Count);
            Assert.Equal(10, artifacts.QuarantineCells.Count);
            Assert.Equal(50, artifacts.RepositoryCells.Count);
        }

        [Fact]
        public void TheMarketLaysOutItsItemsThreeToARow()
        {
            // Four items for sale, so the rows can be counted.
            EditStatic(s => s.BlackMarketData.ItemsForSale = new[] { 1, 2, 3, 4 });

            var market = Tap<Assets.ViewModel.Base.Forms.BlackMarket.BlackMarketContext>(Building(120), FormType.BlackMarketForm);

            Assert.Equal((int)Assets.ViewModel.Base.Forms.BlackMarket.BlackMarketContext.BMTabs.Items, market.GlobalTabIndex.Value);
            // Four items at three to a row fill one row and start a second, making 2.
            Assert.Equal(2, market.Items.Rows.Count);
        }
    }
}
