/*
 * Checks the commands that sell drawing parts and buy technology research, each run in the
 * signed-in session against a queued server answer. Technology registers type 9803 with one level
 * priced at 30 money and 600 construction seconds, then builds the object to buy from it. Both buy
 * tests remove the researched technology afterwards so the shared model is left as found. The
 * second buy test pays part of the price with resources bought alongside. It reads the resources
 * when the command runs, not after the answer.
 */
using System;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Shop.Commands;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Technologies;
using Assets.Model.Base.Gameplay.Technologies.Commands;
using Xunit;

namespace Assembly_CSharp.Tests.Commands.Shop
{
    [Collection("Shared model state")]
    public class TechnologiesCommandsTests : IClassFixture<FreshStart>
    {
        private const int DrawingTypeId = 9105;

        [Fact]
        public void SellDrawingRemovesThePartAndAddsTheServersPrice()
        {
            // Type 9105 is a drawing of 4 parts, and part 2 is given to the user. 100 money plus
            // the answer's 30 gives 130.
            ShopSession.EnsureTypes(new SceneObjectType { Id = DrawingTypeId, DrawingInfo = new DrawingTypeInfo { PartsCount = 4 } });
            ShopSession.SetResources(Resources.FromMoney(100));
            var part = new DrawingPart { TypeId = DrawingTypeId, Part = 2 };
            ShopSession.Edit(user => user.Drawings.AddDrawingPart(part));
            SignedInSession.SetNextAnswer("SellDrawing", "{\"m\":30}");

            Assert.True(SignedInSession.Execute(() => new SellDrawingCmd(part)));

            var sent = ShopSession.Sent("SellDrawing");
            Assert.Equal(DrawingTypeId, (int)sent["t"]);
            Assert.Equal(2, (int)sent["p"]);
            Assert.Equal(130, ShopSession.GetResources().Money);
            Assert.False(SignedInSession.Run(() => ShopSession.Read(user => user.Drawings.HasDrawingPart(part))));
        }

        [Fact]
        public void BuyTechnologyStartsItsResearchUnderTheServersIdAndTimes()
        {
            var technology = Technology();
            ShopSession.SetResources(Resources.FromMoney(100));
            var finish = DateTime.UtcNow.AddMinutes(10);
            // The answer gives research id 6001, price 30 and a finish. 100 less 30 leaves 70, and
            // the technology is kept under its type 9803 with the server's id.
            SignedInSession.SetNextAnswer("Buy", "{\"i\":6001,\"p\":{\"m\":30},\"f\":\"" + finish.ToString("o") + "\"}");

            Assert.True(SignedInSession.Execute(() => new BuyTechnologyCmd(technology)));

            Assert.Equal(9803, (int)ShopSession.Sent("Buy")["o"]["t"]);
            Assert.Equal(70, ShopSession.GetResources().Money);
            var researched = SignedInSession.Run(() => ShopSession.Read(user => user.Technologies[9803]));
            Assert.Equal(6001, researched.Id);
            Assert.Equal(finish, researched.ConstructionInfo.ConstructionFinishTime.Value.ToUniversalTime());
            // Removes the research so the next buy test starts without it.
            ShopSession.Edit(user => user.Technologies.Remove(researched));
        }

        [Fact]
        public void BuyTechnologyTakesTheCrystalsPriceOfTheResourcesItBuys()
        {
            var technology = Technology();
            ShopSession.SetResources(new Resources(5, 10));
            SignedInSession.SetNextAnswer("Buy", "{\"i\":6002,\"p\":{\"g\":1,\"m\":10}}");
            var finished = false;

            // 20 of the 30 money bought for a crystal: the research takes 10 money and the crystal.
            var taken = SignedInSession.Run(() =>
            {
                // The command is executed inside Run rather than through SignedInSession.Execute,
                // so the resources can be read in the same step before the answer arrives.
                // IfFinished sets the flag the wait below watches.
                new BuyTechnologyCmd(technology, Resources.FromMoney(20), Resources.FromGoldMoney(1)).IfFinished(c => finished = true).Execute();
                return ShopSession.Read(user => user.Resources.Raw.Clone());
            });

            // The charge is already taken at this point, before any answer has been handled.
            Assert.Equal(new Resources(4, 0), taken);
            // Waiting for the answer lets the research be added before it is removed below, so no
            // command is still running when the next test starts.
            SignedInSession.StepUntil(() => finished, "the research's answer");
            ShopSession.Edit(user => user.Technologies.Remove(user.Technologies[9803]));
        }

        /// <summary>
        /// Registers the technology type and returns a buying object built from it in the session.
        /// EnsureTypes runs on every call, so both tests share one definition.
        /// </summary>
        private static SceneObject Technology()
        {
            ShopSession.EnsureTypes(new SceneObjectType
            {
                Id = 9803,
                TechnologyInfo = new TechnologyTypeInfo { LevelInfos = new[] { new TechnologyLevelInfo() } },
                SaleableInfo = new SaleableTypeInfo { LevelInfos = new[] { new SaleableLevelInfo { Price = Resources.FromMoney(30), ConstructionSeconds = 600 } } }
            });
            return SignedInSession.Run(() => SceneObjectFactory.MakeBuyingTechnology(StaticData.GetObjectType(9803)));
        }
    }
}
