/*
 * Checks the trading commands that add, remove, accept and list offers in the signed-in session.
 * The constructor gives the user 3 caravans of capacity 1000. Offer builds an offer from a user
 * id, what it offers and what it seeks. The tests check the request fields and how money moves:
 * adding takes the offered resources, removing returns them, and accepting pays what the offer
 * seeks.
 */
using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Trading;
using Assets.Model.Base.Gameplay.Trading.Commands;
using Assets.Model.Base.Gameplay.Units.Payloads;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Assembly_CSharp.Tests.Commands.Shop
{
    [Collection("Shared model state")]
    public class TradingCommandsTests : IClassFixture<FreshStart>
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so these caravan settings are applied before
        /// every test.
        /// </summary>
        public TradingCommandsTests()
        {
            ShopSession.Edit(user =>
            {
                user.ConstructionData.CaravanQuantity = 3;
                user.ConstructionData.CaravanCapacity = 1000;
            });
        }

        [Fact]
        public void AddTradingOfferLoadsItsCaravansAndKeepsItUnderTheServersId()
        {
            ShopSession.SetResources(Resources.FromMoney(300));
            var offer = Offer(SignedInSession.Run(() => AppModel.UserId), Resources.FromMoney(100), Resources.FromGoldMoney(5));
            // The AddOffer answer is just the new id, 77, and the offer must then be kept under it
            // using one caravan.
            SignedInSession.SetNextAnswer("TradingOffers.AddOffer", "77");

            Assert.True(SignedInSession.Execute(() => new AddTradingOfferCmd(offer)));

            Assert.Equal(100, (double)ShopSession.Sent("TradingOffers.AddOffer")["o"]["r"]["m"]);
            Assert.Equal(200, ShopSession.GetResources().Money);
            var kept = SignedInSession.Run(() => ShopSession.Read(user => user.Trading.Offers.Single(o => o.Id == 77)));
            Assert.Equal(1, kept.OfferInfo.NumberOfCaravans);

            // Removing sends only the bare id as the body and returns the 100 offered, bringing
            // money back to 300.
            SignedInSession.SetNextAnswer("TradingOffers.RemoveOffer", "{}");
            Assert.True(SignedInSession.Execute(() => new RemoveTradingOfferCmd(77)));

            Assert.Equal(77, (long)ShopSession.Sent("TradingOffers.RemoveOffer"));
            Assert.Equal(300, ShopSession.GetResources().Money);
            Assert.DoesNotContain(SignedInSession.Run(() => ShopSession.Read(user => user.Trading.Offers.ToList())), o => o.Id == 77);
        }

        [Fact]
        public void AcceptTradingOfferPaysWhatItSeeksAndAddsTheServersCaravan()
        {
            ShopSession.SetResources(Resources.FromMoney(80));
            // The offer belongs to user 9555 and seeks 50 money, so accepting with 80 leaves 30.
            var offer = Offer(9555, Resources.FromGoldMoney(3), Resources.FromMoney(50));
            // The answer describes unit 4401 carrying the offered 3 gold, which must then be among
            // the user's units.
            SignedInSession.SetNextAnswer("TradingOffers.AcceptOffer", "{\"i\":4401,\"o\":9555,\"pd\":{\"r\":{\"g\":3},\"n\":1}}");

            Assert.True(SignedInSession.Execute(() => new AcceptTradingOfferCmd(offer)));

            // The whole offer is sent, so the sought money sits at o.s.r.m.
            Assert.Equal(50, (double)ShopSession.Sent("TradingOffers.AcceptOffer")["o"]["s"]["r"]["m"]);
            Assert.Equal(30, ShopSession.GetResources().Money);
            Assert.True(SignedInSession.Run(() => ShopSession.Read(user => user.Units.Get().Any(u => u.UnitId == 4401))));
        }

        [Fact]
        public void GetTradingOffersSendsTheFiltersAndKeepsTheOffersOwners()
        {
            // The answer holds one offer from user 9556 plus a names list for that user. The name
            // must end up in AppModel.UserNotes.
            SignedInSession.SetNextAnswer("TradingOffers.GetOffers", "{\"c\":1,\"o\":[{\"i\":8,\"u\":9556}],\"n\":[{\"i\":9556,\"n\":\"trader\"}]}");

            Assert.True(SignedInSession.Execute(() => new GetTradingOffersCmd(new GetOffersDto { FromIndex = 20, Count = 10, OfferTypeFilter = OfferTypeFilter.Money })));

            var sent = JObject.Parse(SignedInSession.LastCall("TradingOffers.GetOffers").Body);
            // Paging start, page size and filter go out under i, c and f.
            Assert.Equal(20, (int)sent["i"]);
            Assert.Equal(10, (int)sent["c"]);
            Assert.Equal((int)OfferTypeFilter.Money, (int)sent["f"]);
            Assert.Equal("trader", SignedInSession.Run(() => AppModel.UserNotes[9556].UserName));
        }

        private static TradingOffer Offer(long userId, Resources offered, Resources sought)
        {
            // Offered resources go in OfferInfo and sought ones in SearchInfo. The other payload
            // fields are left unset.
            return new TradingOffer { UserId = userId, OfferInfo = new TradingPayload { Resources = offered }, SearchInfo = new TradingPayload { Resources = sought } };
        }
    }
}
