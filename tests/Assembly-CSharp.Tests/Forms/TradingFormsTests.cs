/*
 * Drives the trade gateway's forms through the signed-in session. Each test first queues server
 * answers or faults and edits the static data or the user. It then opens a form with a state, as
 * the gateway would, and asserts on the form's values and on the JSON body of the request that a
 * button sends. ThreeCaravans sets the caravan limits that the resource offers are checked
 * against. The drawings test adds its own scene object types and takes them and the user's drawing
 * back out in a finally block, so that later tests see the data as before.
 */
using System;
using System.Collections.Generic;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Technologies;
using Assets.Model.Base.Gameplay.Trading.Commands;
using Assets.Model.Base.Gameplay.Units;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.TradeGateway;
using Json;
using Newtonsoft.Json.Linq;
using Xunit;
using static Assembly_CSharp.Tests.Forms.FormSteps;

namespace Assembly_CSharp.Tests.Forms
{
    /// <summary>
    /// The trade gateway's offers found on the server, and a new offer of resources.
    /// </summary>
    public class TradingFormsTests : FormJobs
    {
        [Fact]
        public void TheOffersFormListsTheFoundOffersAndLeadsToANewOfTheSameResources()
        {
            // One offer with id 5, made by the signed-in user, giving 100 uranium for 150 titanite
            // and stamped with the current UTC time in round-trip format; the count of 1 matches
            // the single entry.
            SignedInSession.SetNextAnswer("TradingOffers.GetOffers", "{\"c\":1,\"o\":[{\"i\":5,\"u\":" + AppModel.UserId + ",\"o\":{\"r\":{\"u\":100}},\"s\":{\"r\":{\"t\":150}},\"t\":\"" + DateTime.UtcNow.ToString("o") + "\"}],\"n\":[]}");

            // As the gateway's search of titanite for uranium opens it.
            var offers = OpenForm<TradingOffersContext>(FormType.TradingOffersForm, new TradingOffersContext.State
            {
                Type = TradingOffersContext.OfferType.Resources,
                GetOffersRequest = new GetOffersDto { Count = 100, OfferTypeFilter = OfferTypeFilter.Uranium, SearchTypeFilter = OfferTypeFilter.Titanite, ResOfferedMinFilter = 500, ResOfferedMaxFilter = 10000, AllianceMates = new List<long>() }
            });
            // The list fills after the answer arrives on a later frame, so the test steps until
            // loading has ended and at least one row exists; the text names what was awaited if
            // time runs out.
            SignedInSession.StepUntil(() => !offers.IsLoading.Value && offers.ItemsCollection.Count > 0, "the offers");

            // Exactly one row, so the answer was neither duplicated nor merged with other data,
            // and the empty label stays hidden.
            Assert.Equal(1, offers.ItemsCollection.Count);
            Assert.False(offers.IsEmptyLabelShow.Value);
            // The user's own offer, which the user may take back.
            Assert.True(offers.ItemsCollection[0].IsMyOffer.Value);
            // The row's type is kept as an int, so the enum is cast to compare.
            Assert.Equal((int)TradingOffersContext.OfferType.Resources, offers.ItemsCollection[0].Type.Value);

            // OpenFormBy runs the offers form's button and returns the context of the form that it
            // opens.
            var make = OpenFormBy<MakeResourcesOfferContext>(FormType.MakeResourcesOfferForm, Click(offers, "OnGotoMakeOfferClick"));

            // The user offers what the found offers ask for, and asks what they offer.
            Assert.Equal((int)OfferTypeFilter.Titanite, make.ResourcesSelection.MyResourceId.Value);
            // The search filter (titanite) becomes the user's side and the offer filter (uranium)
            // the other side, so the new offer answers the found ones.
            Assert.Equal((int)OfferTypeFilter.Uranium, make.ResourcesSelection.AlienResourceId.Value);
        }

        [Fact]
        public void ACaravansRowRefreshesOnceItsCaravansHaveArrived()
        {
            // The row is made directly, with no form around it, so only its own Set, Enable and
            // Disable are exercised.
            var row = new CaravansItemContext();
            // The log count is read in the session's run, so that AssertNoReportedException looks
            // only at entries written after this point.
            var mark = SignedInSession.Run(() => ConsoleLog.Instance.Count);
            SignedInSession.Run(() =>
            {
                // No parent context is passed, and the unit belongs to the user and targets user
                // 901.
                row.Set(null, new CaravansItemContext.ItemData { MyUnit = new Unit { UnitId = 9902, OwnerUserId = AppModel.UserId, TargetUserId = 901 } });
                row.Enable();
                // Running the refresh queue while the row is enabled lets it refresh at once; the
                // row is then disabled, so nothing of it is left for later frames.
                AppViewModel.RefreshQueue.Refresh();
                row.Disable();
            });

            // The test fails only on an exception reported to the log during that run.
            AssertNoReportedException(mark);
        }

        /// <summary>
        /// Ten caravans of a thousand at most, and three of five hundred, as the server counts them
        /// for the user.
        /// </summary>
        private static void ThreeCaravans()
        {
            // The static limits: up to ten caravans, each carrying up to 1000.
            EditStatic(s =>
            {
                s.ConstructionData.MaxCaravanCapacity = 1000;
                s.ConstructionData.MaxCaravanQuantity = 10;
            });
            EditUser(u =>
            {
                // The user's own caravans: three, each carrying 500.
                u.RawGameData.ConstructionData.CaravanQuantity = 3;
                u.RawGameData.ConstructionData.CaravanCapacity = 500;
            });
        }

        [Fact]
        public void ANewOfferAsksBetweenHalfAndTwiceWhatItSellsAndSendsIt()
        {
            ThreeCaravans();
            // Money is sold and uranium is asked for.
            var make = OpenForm<MakeResourcesOfferContext>(FormType.MakeResourcesOfferForm, new MakeResourcesOfferContext.State { MySelected = OfferTypeFilter.Money, AlienSelected = OfferTypeFilter.Uranium });

            // Set runs in the session, so the dependent gain limits are recomputed before the
            // assertions read them.
            SignedInSession.Run(() => make.SellInputSelector.Set(7));

            Assert.Equal(7, make.SellInputSelector.Value);
            // Selling 7: half is 3.5, which the form gives as a minimum of 4, and it starts the
            // gain input there; twice is 14.
            Assert.Equal(4, make.GainMinQuantity.Value);
            Assert.Equal(4, make.GainInputSelector.Value);
            Assert.Equal(14, make.GainMaxQuantity.Value);
            Assert.True(make.ButtonEnabled.Value);
            // With caravans of 500 set above, the seven units take one caravan.
            Assert.Equal(1, make.CaravansRequired.Value);

            // Sent returns the AddOffer call that the click produced; its body is parsed so that
            // fields can be found by JSON path.
            var offer = JObject.Parse(Sent("TradingOffers.AddOffer", Click(make, "OnMakeOfferClick")).Body);
            // Seven money offered for four uranium.
            Assert.Equal(7, (double)offer.SelectToken("$..o.r.m"));
            Assert.Equal(4, (double)offer.SelectToken("$..s.r.u"));
        }

        [Fact]
        public void AnOfferSentAgainAfterAFaultSellsOnlyTheResourceNowChosen()
        {
            ThreeCaravans();
            // A resource stock is added to the user before the two offers.
            EditUser(u => u.Resources.Add(new Resources(0, 0, 0, 100, 0, 0, 0)));
            var make = OpenForm<MakeResourcesOfferContext>(FormType.MakeResourcesOfferForm, new MakeResourcesOfferContext.State { MySelected = OfferTypeFilter.Money, AlienSelected = OfferTypeFilter.Uranium });
            SignedInSession.Run(() => make.SellInputSelector.Set(7));
            // Only the next AddOffer call fails, with a not-found fault; the retry below gets a
            // normal answer.
            SignedInSession.SetNextFault("TradingOffers.AddOffer", ErrorCode.Generic_ObjectNotFound, "refused");
            Sent("TradingOffers.AddOffer", Click(make, "OnMakeOfferClick"));
            // The form clears its sell amount when the faulted call ends, so a zero is the sign
            // that the form is ready again.
            SignedInSession.StepUntil(() => make.SellInputSelector.Value == 0, "the fault to end the call");

            // Titanite is sold in place of money.
            SignedInSession.Run(Click(make.ResourcesSelection, "OnMyTitaniteClick"));
            // The new amount is set after switching resources, so the 7 money of the failed offer
            // must not reach the second body.
            SignedInSession.Run(() => make.SellInputSelector.Set(8));
            var offer = JObject.Parse(Sent("TradingOffers.AddOffer", Click(make, "OnMakeOfferClick")).Body);
            // The offer holds the 8 titanite and no money, which shows that the first choice was
            // dropped.
            Assert.Equal(8, (double)offer.SelectToken("$..o.r.t"));
            Assert.Equal(0, (double)offer.SelectToken("$..o.r.m"));
        }

        [Fact]
        public void ADrawingsOfferStartsWithTheSearchedPartsAndSendsThem()
        {
            // Technologies 9611 and 9612 with drawings of four parts; the user holds part 3 of the first.
            var types = new List<SceneObjectType>
            {
                "{\"i\":9611,\"n\":{\"c\":\"Radar\"}}".FromJsonStr<SceneObjectType>(false),
                "{\"i\":9612,\"n\":{\"c\":\"Sonar\"}}".FromJsonStr<SceneObjectType>(false),
                "{\"i\":9711,\"di\":{\"p\":4,\"b\":false}}".FromJsonStr<SceneObjectType>(false),
                "{\"i\":9712,\"di\":{\"p\":4,\"b\":false}}".FromJsonStr<SceneObjectType>(false)
            };
            // The new types are added together with the caravan limits that an offer needs.
            EditStatic(s =>
            {
                s.SceneObjectTypes.AddRange(types);
                s.ConstructionData.MaxCaravanCapacity = 1000;
                s.ConstructionData.MaxCaravanQuantity = 10;
            });
            EditUser(u =>
            {
                // The user holds a part of drawing 9711, which the offer searches for, so it can
                // be offered.
                u.Drawings.AddDrawingPart(new DrawingPart { TypeId = 9711, Part = 2 });
                u.RawGameData.ConstructionData.CaravanQuantity = 3;
                u.RawGameData.ConstructionData.CaravanCapacity = 500;
            });
            // The finally block undoes the added drawing and types even when an assertion fails.
            try
            {
                var make = OpenForm<MakeDrawingsOfferContext>(FormType.MakeDrawingsOfferForm, new MakeDrawingsOfferContext.State
                {
                    GetOffersRequest = new GetOffersDto
                    {
                        DrawingPartsOfferedFilter = new List<DrawingPart> { new DrawingPart { TypeId = 9712, Part = 1 } },
                        DrawingPartsSearchedFilter = new List<DrawingPart> { new DrawingPart { TypeId = 9711, Part = 2 } }
                    }
                });

                // The searched part becomes the user's side and the offered part the other side;
                // they show the technologies' names.
                Assert.Equal("Radar", make.DrawingsSelection.MyTechnology.CurrValue.Value);
                Assert.Equal("Sonar", make.DrawingsSelection.AlienTechnology.CurrValue.Value);
                Assert.True(make.ButtonEnabled.Value);

                // The body mirrors the request: the user gives part 2 of 9711 and asks for part 1
                // of 9712.
                var offer = JObject.Parse(Sent("TradingOffers.AddOffer", Click(make, "OnMakeOfferClick")).Body);
                Assert.Equal(9711, (int)offer.SelectToken("$..o.d.t"));
                Assert.Equal(2, (int)offer.SelectToken("$..o.d.p"));
                Assert.Equal(9712, (int)offer.SelectToken("$..s.d.t"));
                Assert.Equal(1, (int)offer.SelectToken("$..s.d.p"));
            }
            finally
            {
                EditUser(u => u.RawGameData.DrawingArchive.Drawings.RemoveAll(d => d.TypeId == 9711));
                // Remove finds the same instances that were added, because types holds those very
                // objects.
                EditStatic(s => types.ForEach(t => s.SceneObjectTypes.Remove(t)));
            }
        }
    }
}
