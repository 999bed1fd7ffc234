using System;
using System.Collections.Generic;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.ResourcesConversion;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay.Units.States;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Gameplay.Shop.Commands;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Assembly_CSharp.Tests.Commands.Shop
{
    /// <summary>
    /// Every class in this collection uses the same user model, so xUnit runs them one after
    /// another rather than in parallel.
    /// </summary>
    [Collection("Shared model state")]
    public class ShopCommandsTests : IDisposable, IClassFixture<FreshStart>
    {
        /// <summary>
        /// xUnit calls Dispose after every test, so buildings that a test placed or bought do not
        /// stay in the sector for the next one.
        /// </summary>
        public void Dispose()
        {
            ShopSession.RemoveTestBuildings();
        }

        [Fact]
        public void BuyBuildingPlacesItUnderTheServersIdThenCancelBuyRemovesItWithItsCompensation()
        {
            // Type 8801 lists 100 money for level 1, but the charge follows the answer's price of
            // 90: 300 - 90 = 210.
            var type = ShopSession.BuildingType(8801);
            ShopSession.SetResources(Resources.FromMoney(300));
            var finish = DateTime.UtcNow.AddMinutes(1);
            // The answer hands over the building's id 5001, the price "p", the start "t" and the
            // finish "f".
            SignedInSession.SetNextAnswer("Buy", "{\"i\":5001,\"p\":{\"m\":90},\"t\":\"" + DateTime.UtcNow.ToString("o") + "\",\"f\":\"" + finish.ToString("o") + "\"}");

            Assert.True(SignedInSession.Execute(() => new BuyBuildingCmd(type, 10, 10)));

            // Sent already steps into the call's "o"; the bought object lies under a further "o",
            // with its type as "t" and its grid place under "gi".
            var sent = ShopSession.Sent("Buy")["o"];
            Assert.Equal(8801, (int)sent["t"]);
            Assert.Equal(10, (int)sent["gi"]["x"]);
            Assert.Equal(210, ShopSession.GetResources().Money);
            // Reading by 5001 shows the building was placed under the server's id.
            var building = SignedInSession.Run(() => ShopSession.Read(user => user.Sector.GetBuilding(5001)));
            Assert.Equal(finish, building.ConstructionInfo.ConstructionFinishTime.Value.ToUniversalTime());

            // The compensation of 70 is added back: 210 + 70 = 280.
            SignedInSession.SetNextAnswer("CancelBuy", "{\"c\":{\"m\":70}}");
            Assert.True(SignedInSession.Execute(() => new CancelBuyCmd(building)));

            Assert.Equal(5001, (long)ShopSession.Sent("CancelBuy")["i"]);
            Assert.Equal(280, ShopSession.GetResources().Money);
            Assert.Null(SignedInSession.Run(() => ShopSession.Read(user => user.Sector.GetBuilding(5001))));
        }

        [Fact]
        public void UpgradeBuildingChargesTheNextLevelAndTakesTheServersTimes()
        {
            // The building stands at level 1, so the next level is level 2, listed at 200; the
            // answer also asks 200, leaving 250 - 200 = 50.
            var building = ShopSession.PlaceBuilding(ShopSession.BuildingType(8802), 5002, 20);
            ShopSession.SetResources(Resources.FromMoney(250));
            var finish = DateTime.UtcNow.AddMinutes(2);
            SignedInSession.SetNextAnswer("Buy", "{\"i\":5002,\"p\":{\"m\":200},\"t\":\"" + DateTime.UtcNow.ToString("o") + "\",\"f\":\"" + finish.ToString("o") + "\"}");

            Assert.True(SignedInSession.Execute(() => new UpgradeBuildingCmd(building)));

            Assert.Equal(5002, (long)ShopSession.Sent("Buy")["o"]["i"]);
            Assert.Equal(50, ShopSession.GetResources().Money);
            // The same object that was placed carries the finish time from the answer.
            Assert.Equal(finish, SignedInSession.Run(() => building.ConstructionInfo.ConstructionFinishTime.Value.ToUniversalTime()));
        }

        [Fact]
        public void RepairBuildingStartsTheRepairOfABrokenBuildingAtTheServersTimes()
        {
            // broken: true gives the repair command a broken building; the answer brings the
            // repair's start "s" and finish "f".
            var building = ShopSession.PlaceBuilding(ShopSession.BuildingType(8803), 5003, 30, broken: true);
            var finish = DateTime.UtcNow.AddMinutes(10);
            SignedInSession.SetNextAnswer("RepairBuilding", "{\"s\":\"" + DateTime.UtcNow.ToString("o") + "\",\"f\":\"" + finish.ToString("o") + "\"}");

            Assert.True(SignedInSession.Execute(() => new RepairBuildingCmd(building)));

            Assert.Equal(5003, (long)ShopSession.Sent("RepairBuilding")["i"]);
            Assert.Equal(finish, SignedInSession.Run(() => ShopSession.Read(user => user.Sector.GetBuilding(5003)).ConstructionInfo.ConstructionFinishTime.Value.ToUniversalTime()));
        }

        [Fact]
        public void StartResourceConversionJobTakesItsInputAndKeepsTheServersJob()
        {
            // A building of type 8804 whose levels list a storage limit of 1000 money.
            ShopSession.PlaceBuilding(ShopSession.BuildingType(8804, Resources.FromMoney(1000)), 5004, 40);
            // Replaces all of the conversion data with a single job type, 7: 10 biochips in, 50
            // money out, one hour.
            ShopSession.EditStaticData(data => data.ResourcesConversionData = new StaticResourcesConversionData
            {
                ConversionJobTypes = new List<ResourcesConversionJobType> { new ResourcesConversionJobType { Id = 7, InResources = Resources.FromBiochips(10), OutResources = Resources.FromMoney(50), DurationHours = 1 } }
            });
            ShopSession.SetResources(Resources.FromBiochips(10));
            var finish = DateTime.UtcNow.AddHours(1);
            // The answer's job has its own id 71, type 7, the finish, its cost "c" and its output
            // "o".
            SignedInSession.SetNextAnswer("StartConversionJob", "{\"j\":{\"i\":71,\"t\":7,\"f\":\"" + finish.ToString("o") + "\",\"c\":{\"c\":10},\"o\":{\"m\":50}}}");

            Assert.True(SignedInSession.Execute(() => new StartResourceConversionJobCmd(7, 1)));

            // The sent "i" is the job type 7, not the job id.
            Assert.Equal(7, (int)ShopSession.Sent("StartConversionJob")["i"]);
            // The input is taken: 10 - 10 = 0.
            Assert.Equal(0, ShopSession.GetResources().Biochips);
            var job = SignedInSession.Run(() => ShopSession.Read(user => user.ResourcesConversion.CurrentJob));
            Assert.Equal(71, job.Id);
            Assert.Equal(finish, job.ConversionFinishTime.Value.ToUniversalTime());
            // Clears the job so the next test starts without one.
            ShopSession.Edit(user => user.ResourcesConversion.CurrentJob = null);
        }

        [Fact]
        public void AFailedInstantResourceConversionGivesBackItsInputAndLeavesNoCurrentJob()
        {
            // EnsureTypes adds a type only while it is missing, so 8805 keeps whichever storage
            // limit the first test to ask for it gave.
            ShopSession.PlaceBuilding(ShopSession.BuildingType(8805, Resources.FromMoney(1000)), 5005, 50);
            // Job type 8 sets no DurationHours.
            ShopSession.EditStaticData(data => data.ResourcesConversionData = new StaticResourcesConversionData
            {
                ConversionJobTypes = new List<ResourcesConversionJobType> { new ResourcesConversionJobType { Id = 8, InResources = Resources.FromBiochips(10), OutResources = Resources.FromMoney(50) } }
            });
            ShopSession.SetResources(Resources.FromBiochips(10));
            // The server answers the call with this fault, so Execute returns false.
            SignedInSession.SetNextFault("StartConversionJob", ErrorCode.Generic_ObjectNotFound, "refused");

            Assert.False(SignedInSession.Execute(() => new StartResourceConversionJobCmd(8, 1)));

            // The 10 biochips taken as input are back.
            Assert.Equal(10, ShopSession.GetResources().Biochips);
            Assert.Null(SignedInSession.Run(() => ShopSession.Read(user => user.ResourcesConversion.CurrentJob)));
        }

        [Fact]
        public void BuyTroopsWithoutConstructionTimeChargesTheCountAndAddsTheTroops()
        {
            // EnsureTypes skips 9802 once it is there, so this test and the next can both declare
            // it: a troop type with one level at 10 money each.
            ShopSession.EnsureTypes(new SceneObjectType
            {
                Id = 9802,
                TroopsInfo = new TroopsTypeInfo { LevelInfos = new[] { new TroopsLevelInfo() } },
                SaleableInfo = new SaleableTypeInfo { LevelInfos = new[] { new SaleableLevelInfo { Price = Resources.FromMoney(10) } } }
            });
            var type = SignedInSession.Run(() => StaticData.GetObjectType(9802));
            ShopSession.SetResources(Resources.FromMoney(100));
            // The answer charges 4 × 10 = 40, leaving 60.
            SignedInSession.SetNextAnswer("Buy", "{\"p\":{\"m\":40}}");

            Assert.True(SignedInSession.Execute(() => new BuyTroopsCmd(SceneObjectFactory.MakeBuyingTroops(type, 4))));

            // The count sent sits under the object's "ti".
            Assert.Equal(4, (long)ShopSession.Sent("Buy")["o"]["ti"]["c"]);
            Assert.Equal(60, ShopSession.GetResources().Money);
            // Expects no troops of 9802 before the test; the key is removed again below.
            Assert.Equal(4, SignedInSession.Run(() => ShopSession.Read(user => user.Troops.Get().CountByType[9802])));
            ShopSession.Edit(user => user.Troops.Get().CountByType.Remove(9802));
        }

        [Fact]
        public void RefusedBuyOfTroopsWithoutConstructionTimeLeavesTheQueuedOrderOfTheType()
        {
            ShopSession.EnsureTypes(new SceneObjectType
            {
                Id = 9802,
                TroopsInfo = new TroopsTypeInfo { LevelInfos = new[] { new TroopsLevelInfo() } },
                SaleableInfo = new SaleableTypeInfo { LevelInfos = new[] { new SaleableLevelInfo { Price = Resources.FromMoney(10) } } }
            });
            var type = SignedInSession.Run(() => StaticData.GetObjectType(9802));
            // A queued factory order with a TotalCount of 6; after the refused buy of 4 it must
            // still count 6, and the money must still be 100.
            var order = new TroopsOrder(9901, 9802, 6);
            ShopSession.SetResources(Resources.FromMoney(100));
            ShopSession.Edit(user => user.RawGameData.TroopsData.TroopsFactory.Orders.Add(order));
            SignedInSession.SetNextFault("Buy", ErrorCode.Unknown, "no");

            Assert.False(SignedInSession.Execute(() => new BuyTroopsCmd(SceneObjectFactory.MakeBuyingTroops(type, 4))));

            Assert.Equal(100, ShopSession.GetResources().Money);
            Assert.Equal(6, order.TotalCount);
            ShopSession.Edit(user => user.RawGameData.TroopsData.TroopsFactory.Orders.Remove(order));
        }

        [Fact]
        public void UpgradeRobotTurnsItIntoTheNextTypeForTheDifferenceInPrice()
        {
            // The robot uses id 5005 like the conversion test's building; Dispose removes that one
            // between tests.
            var robot = ShopSession.PlaceBuilding(ShopSession.BuildingType(8805), 5005, 50, level: 2);
            // Changes the cached type object itself, so 8806 costs 500 for the rest of the run.
            ShopSession.BuildingType(8806).SaleableInfo.LevelInfos[0].Price = Resources.FromMoney(500);
            // The upgrade list names 8805, then 8806.
            ShopSession.EditStaticData(data => data.RobotUpgradeList = new[] { 8805, 8806 });
            ShopSession.SetResources(Resources.FromMoney(400));
            var finish = DateTime.UtcNow.AddMinutes(1);
            // The answer's "p" of 300 is the charge (400 - 300 = 100); its "o" is the building
            // taking the robot's place: id 5005, type 8806, level 0, with the finish "f".
            SignedInSession.SetNextAnswer("UpgradeRobot", "{\"p\":{\"m\":300},\"o\":{\"i\":5005,\"t\":8806,\"c\":{\"l\":0,\"f\":\"" + finish.ToString("o") + "\"},\"bi\":{},\"gi\":{\"x\":50,\"y\":90}}}");

            Assert.True(SignedInSession.Execute(() => new UpgradeRobotCmd(robot, 8806)));

            var sent = ShopSession.Sent("UpgradeRobot");
            // The sent value holds the building id under "o" and the target type under "l".
            Assert.Equal(5005, (long)sent["o"]);
            Assert.Equal(8806, (int)sent["l"]);
            Assert.Equal(100, ShopSession.GetResources().Money);
            // Reading 5005 again shows the sector's building now has type 8806.
            var upgraded = SignedInSession.Run(() => ShopSession.Read(user => user.Sector.GetBuilding(5005)));
            Assert.Equal(8806, upgraded.TypeId);
            Assert.Equal(finish, upgraded.ConstructionInfo.ConstructionFinishTime.Value.ToUniversalTime());
        }

        [Fact]
        public void ApplyMovementBoostSpendsTheItemAndTakesTheServersArrivalTime()
        {
            ShopSession.EditStaticData(data =>
            {
                // RemoveAll before Add leaves a single item type 9805, even if static data already
                // holds one.
                data.ItemsData.Items.RemoveAll(i => i.Id == 9805);
                data.ItemsData.Items.Add(new ItemType { Id = 9805, BoostData = new ItemBoostData(), GraphicsInfo = new ItemGraphicsInfo { ActivationMessage = new LocalizedText { Value = "boost" } } });
            });
            // A unit of the user moving forward, due to arrive in one hour.
            var unit = new Unit { UnitId = 7001, OwnerUserId = SignedInSession.Run(() => AppModel.UserId), StateMovingForward = new UnitStateMoving { DepartureTime = DateTime.UtcNow, ArrivalTime = DateTime.UtcNow.AddHours(1) } };
            ShopSession.Edit(user =>
            {
                user.Units.Add(unit);
                // Two items, so one is left after the boost.
                user.Items.AddItem(9805, 2);
            });
            var arrival = DateTime.UtcNow.AddMinutes(30);
            SignedInSession.SetNextAnswer("ApplyMovementBoost", "{\"a\":\"" + arrival.ToString("o") + "\"}");

            Assert.True(SignedInSession.Execute(() => new ApplyMovementBoostCmd(unit, 9805, false)));

            var sent = ShopSession.Sent("ApplyMovementBoost");
            Assert.Equal(7001, (long)sent["i"]);
            Assert.Equal(9805, (int)sent["b"]);
            // One item spent: 2 - 1 = 1.
            Assert.Equal(1, SignedInSession.Run(() => ShopSession.Read(user => user.Items.GetItemsCount(9805))));
            // The arrival now comes from the answer: in 30 minutes instead of an hour.
            Assert.Equal(arrival, SignedInSession.Run(() => unit.StateMovingForward.ArrivalTime.ToUniversalTime()));
            // Takes out the unit and the one item left.
            ShopSession.Edit(user =>
            {
                user.Units.Remove(unit);
                user.Items.RemoveItem(9805, 1);
            });
        }

        [Fact]
        public void BuyBoostTdrFinishesABuildingUnderConstructionAtOnce()
        {
            // Level 0 with a construction period starting at the user's normalized time puts the
            // building under construction.
            var building = ShopSession.PlaceBuilding(ShopSession.BuildingType(8807), 5007, 60, level: 0);
            ShopSession.Edit(user => user.ConstructionData.SetConstructionPeriod(building, user.Normalization.Time));
            ShopSession.SetResources(Resources.FromGoldMoney(100));
            // The answer's "r" repeats the price the model's shop quotes, so the gold left is 100
            // minus that price.
            var price = SignedInSession.Run(() => ShopSession.Read(user => user.Shop.GetInstantObjectPrice(BoostTypeId.InstantBuilding, 5007)));
            SignedInSession.SetNextAnswer("BuyBoost", "{\"r\":" + JObject.FromObject(new { g = price.GoldMoney }) + "}");

            Assert.True(SignedInSession.Execute(() => new BuyBoostTdrCmd(BoostTypeId.InstantBuilding, building)));

            var sent = ShopSession.Sent("BuyBoost");
            Assert.Equal(5007, (long)sent["i"]);
            // "l" is the level the building reaches, 1.
            Assert.Equal(1, (int)sent["l"]);
            Assert.Equal(100 - price.GoldMoney, ShopSession.GetResources().GoldMoney);
            Assert.Equal(1, SignedInSession.Run(() => ShopSession.Read(user => user.Sector.GetBuilding(5007)).Level));
        }

        [Fact]
        public void RepairBuildingForFriendAsksTheServerOnceADayAFriend()
        {
            // The call's whole body holds the friend as "u" and the building as "b"; it is not
            // nested under "o".
            Assert.True(SignedInSession.Execute(() => new RepairBuildingForFriendCmd(9601, 0, 33)));

            var sent = JObject.Parse(SignedInSession.LastCall("RepairBuildingForFriend").Body);
            Assert.Equal(9601, (long)sent["u"]);
            Assert.Equal(33, (long)sent["b"]);

            // Replaces the repaired list with 9602 alone; the command for 9602 is refused before
            // any call, as the last call still carries building 33.
            ShopSession.Edit(user => user.RawGameData.Sector.BuildingRepairedForUserIds = new List<long> { 9602 });
            Assert.False(SignedInSession.Execute(() => new RepairBuildingForFriendCmd(9602, 0, 34)));
            Assert.Equal(33, (long)JObject.Parse(SignedInSession.LastCall("RepairBuildingForFriend").Body)["b"]);
        }

        [Fact]
        public void BuyConstructionWorkerChargesTheNextWorkersPriceAndReadiesItsSlot()
        {
            // The next worker's price comes from static data for the current count.
            var count = ShopSession.Read(user => user.Workers.AvailableCount);
            var price = SignedInSession.Run(() => StaticData.Current.ConstructionData.GetWorkerNextPrice(count));
            ShopSession.SetResources(Resources.FromGoldMoney(100));
            // The answer's "r" is 5 under the static price, and the gold follows the answer: with
            // a price of 40 the answer says 35 and 65 is left.
            SignedInSession.SetNextAnswer("BuyConstructionWorker", "{\"r\":{\"g\":" + (price.GoldMoney - 5) + "}}");
            try
            {
                Assert.True(SignedInSession.Execute(() => new BuyConstructionWorkerCmd()));

                Assert.Equal(count + 1, ShopSession.Read(user => user.Workers.AvailableCount));
                Assert.Equal(count + 1, ShopSession.Read(user => user.Workers.FreeWorkersCount));
                Assert.Equal(100 - price.GoldMoney + 5, ShopSession.GetResources().GoldMoney);
            }
            finally
            {
                // Runs even when an assertion fails, putting the worker count back and refreshing
                // the workers.
                ShopSession.Edit(user =>
                {
                    user.ConstructionData.ConstructionWorkersCount = count;
                    user.Workers.Update();
                });
            }
        }

        [Fact]
        public void TheConstructionDataHashTellsTheRobotDiscountApart()
        {
            Assert.NotEqual(new ConstructionData().CalcHash(), new ConstructionData { BuildRobotWithDiscount = true }.CalcHash());
        }

        [Fact]
        public void WorkersUpdateWithoutStaticConstructionDataKeepsTheFreeWorkers()
        {
            // Kept so that the finally block can put it back.
            var data = SignedInSession.Run(() => StaticData.Current.ConstructionData);
            var free = ShopSession.Read(user => user.Workers.FreeWorkersCount);
            // With no construction data, Update must keep the free workers counted before.
            ShopSession.EditStaticData(d => d.ConstructionData = null);
            try
            {
                ShopSession.Edit(user => user.Workers.Update());

                Assert.Equal(free, ShopSession.Read(user => user.Workers.FreeWorkersCount));
            }
            finally
            {
                ShopSession.EditStaticData(d => d.ConstructionData = data);
            }
        }
    }
}
