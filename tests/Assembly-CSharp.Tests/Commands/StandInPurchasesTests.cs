using Assembly_CSharp.Tests.Commands.Alliances;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Shop.Commands;
using Assets.Model.Base.Gameplay.Static;
using Xunit;
using static Assembly_CSharp.Tests.Forms.FormSteps;

namespace Assembly_CSharp.Tests.Commands
{
    /// <summary>
    /// Purchases that the game server stand-in answers itself, on the shipped data.
    /// </summary>
    [Collection("Shared model state")]
    public class StandInPurchasesTests : IClassFixture<FreshStart>
    {
        [Fact]
        public void AMineBuiltOnTheOreLeavesItsStaticPriceSpentOnceItsAnswerIsIn()
        {
            var ore = Building(198);
            var money = SignedInSession.ReadUser(u => u.Resources.Raw.Money);
            var price = SignedInSession.Run(() => ore.SaleableInfo.Price.Money);

            Assert.True(SignedInSession.Execute(() => new UpgradeBuildingCmd(ore)));

            Assert.Equal(money - price, SignedInSession.ReadUser(u => u.Resources.Raw.Money));
        }

        [Fact]
        public void TheGatesUpgradeTakesItsOwnTimeAndItsFreeBoostFinishesIt()
        {
            var gate = Building(202);
            Assert.True(SignedInSession.Execute(() => new UpgradeBuildingCmd(gate)));

            // The gate's level 2 is built in its own 120 s, not in a troop's training time.
            var times = SignedInSession.Run(() => gate.ConstructionInfo.ConstructionFinishTime.Value - gate.ConstructionInfo.ConstructionStartTime.Value);
            // Finish minus start, read from the building itself once the upgrade has begun.
            Assert.Equal(120, times.TotalSeconds);

            Assert.True(SignedInSession.Execute(() => new BuyBoostTdrCmd(BoostTypeId.InstantBuilding, gate)));
            // StepUntil keeps advancing the session until the condition holds; the text names what
            // was awaited.
            SignedInSession.StepUntil(() => gate.Level == 2 && !gate.InProgress, "the gate to reach level 2");
        }

        [Fact]
        public void WolvesTrainedFromHoundsEndTheirOrderAndJoinTheTroops()
        {
            // Two wolves (9201), as the upgrade form buys them, take six of the seven hounds
            // (9200) and four upgrade items (2310).
            SignedInSession.EditUser(user =>
            {
                // Seven hounds make the leftover count checkable: training two wolves takes six,
                // leaving 7 - 6 = 1.
                user.Troops.Get().CountByType[9200] = 7;
                user.Items.AddItem(new ItemObject(2310, 4));
            });
            Assert.True(SignedInSession.Execute(() => new BuyTroopsCmd(SceneObjectFactory.MakeBuyingTroops(StaticData.GetObjectType(9201), 2))));

            // The order count reaches zero only once training has ended, so the troop counts below
            // are read after the wolves have joined.
            SignedInSession.StepUntil(() => AllianceCalls.ReadHere(user => user.Troops.Factory.OrdersCount) == 0, "the wolves' order to end");
            Assert.Equal(2, SignedInSession.ReadUser(user => user.Troops.Get().CountByType[9201]));
            Assert.Equal(1, SignedInSession.ReadUser(user => user.Troops.Get().CountByType[9200]));
        }
    }
}
